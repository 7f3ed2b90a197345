using System;

// Classe per settare eccezioni gestite dall'applicazione
public class zClassCustomException : Exception
{
    public zClassCustomException() { }

    public zClassCustomException(string sMsg) : base(sMsg)
    {
    }

    /// <summary>
    /// Keeps oInner as InnerException so the original failure stays traceable.
    /// </summary>
    public zClassCustomException(string sMsg, Exception oInner) : base(sMsg, oInner)
    {
    }
}

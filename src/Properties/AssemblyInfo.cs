using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// GUID della libreria (nome del mutex Generic di zClassApplication)
[assembly: Guid("6f0b8c52-3d1e-4a7b-9c2f-5e8d1a4b7c30")]

// i test vedono le classi interne (zClassCommon, zClassAPI)
[assembly: InternalsVisibleTo("zClasses.Tests")]

using Xunit;

// i test condividono la lingua statica di zClassApplication, i file e i database: uno alla volta
[assembly: CollectionBehavior(DisableTestParallelization = true)]

using Xunit;

/// <summary>
/// The engine stand-in is static, so tests that use it run one at a time.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}

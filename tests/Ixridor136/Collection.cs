using Xunit;

namespace Tests.Ixridor136
{
    /// <summary>IxridorDevice is one instance per process: the Ixridor 1.3.6 tests run one after another.</summary>
    [CollectionDefinition("Ixridor136", DisableParallelization = true)]
    public class Ixridor136Collection
    {
    }
}

namespace ApplicationFramework.Helpers
{
    /// <summary>
    /// The registry hive that a RegistryManager opens its key under.
    /// </summary>
    public enum RegistryType
    {
        ClassesRoot,
        CurrentConfig,
        CurrentUser,
        DynData,
        LocalMachine,
        PerformanceData,
        Users,
    }
}

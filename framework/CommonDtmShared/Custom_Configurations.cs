namespace CommonDtmShared
{
    /// <summary>
    /// The numbers a drive gives its stored customer configurations: one-based, 1 for the first
    /// (CusConf0Value) up to 4 (CusConf3Value), 0 for none, as the parameters manager reads the
    /// active configuration.
    /// </summary>
    public enum Custom_Configurations : uint
    {
        CustomConfigurationNone = 0,
        CustomConfiguration0 = 1,
        CustomConfiguration1 = 2,
        CustomConfiguration2 = 3,
        CustomConfiguration3 = 4
    }
}

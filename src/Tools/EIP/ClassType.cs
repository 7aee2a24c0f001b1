namespace Tools.EIP
{
    using System;

    /// <summary>
    /// EtherNet/IP transport class of a connection; a connection may hold more than one.
    /// </summary>
    [Flags]
    public enum ClassType
    {
        Class1 = 1,
        Class2 = 2,
        Class3 = 4
    }
}

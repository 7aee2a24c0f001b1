namespace RENLAVO.ProtMgr.Communication
{
    /// <summary>
    /// Identifies a connection of a physical protocol: two connect requests whose parameters are
    /// equal share one connection.
    /// </summary>
    public abstract class ConnectionParams
    {
        public abstract override bool Equals(object obj);

        public abstract override int GetHashCode();
    }
}

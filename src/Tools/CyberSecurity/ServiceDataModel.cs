/*
 * Mutable record of a service id, its channel id and three flags, all defaulting to false.
 */
namespace Tools.CyberSecurity
{
    public class ServiceDataModel
    {
        public int Id { get; set; }
        public uint ChannelId { get; set; }

        public bool Status { get; set; }

        public bool IsServiceLocked { get; set; }

        public bool IsApplyPending { get; set; }
    }
}

namespace RENLAVO.ProtMgr.Communication
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One protocols chain, from its top protocol down to the physical protocol that carries it.
    /// Ids are kept as the configuration gives them.
    /// </summary>
    public class ProtocolsChainModel
    {
        private readonly List<string> protocolIds;

        public ProtocolsChainModel(IEnumerable<string> chain)
        {
            protocolIds = new List<string>(chain);
            if (protocolIds.Count == 0)
            {
                throw new ArgumentException("A protocols chain holds at least one protocol.", nameof(chain));
            }
        }

        /// <summary>
        /// First protocol of the chain, the one that receives the services.
        /// </summary>
        public string TopProtocol
        {
            get { return protocolIds[0]; }
        }

        /// <summary>
        /// Last protocol of the chain, the physical link.
        /// </summary>
        public string PhysicalProtocol
        {
            get { return protocolIds[protocolIds.Count - 1]; }
        }

        /// <summary>
        /// Makes each protocol of the chain the parent of the next one; the top protocol gets no
        /// parent and the physical one no sub protocol.
        /// </summary>
        public void LinkProtocols(IDictionary<string, Protocol> protocols)
        {
            Protocol parent = null;
            foreach (string protocolId in protocolIds)
            {
                Protocol protocol = protocols[protocolId];
                protocol.LinkUnder(parent);
                parent = protocol;
            }
        }
    }
}

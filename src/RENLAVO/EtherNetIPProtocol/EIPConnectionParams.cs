/*
 * Connection parameters keyed only by an extended identifier string, so two instances compare
 * equal and hash alike exactly when their identifiers match.
 */
using System;
using RENLAVO.ProtMgr.Communication;

namespace RENLAVO.EtherNetIPProtocol
{
    public class EIPConnectionParams : ConnectionParams
    {
        public EIPConnectionParams(string extendedId) { this.extendedId = extendedId; }

        public override bool Equals(Object obj) { return ((EIPConnectionParams)obj).extendedId == extendedId; }
        public override int GetHashCode() { return extendedId.GetHashCode(); }

        readonly string extendedId;
    }
}

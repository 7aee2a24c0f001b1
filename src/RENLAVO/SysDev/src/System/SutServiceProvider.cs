/*
 * Owns one SutConnect, created at construction and exposed as a public field; Dispose disposes it
 * and clears the field.
 */
using System;

using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.ElementsProvider;

using JaldeMex.SutBrick;

namespace RENLAVO.SysDev.src.System
{
    public class            SutServiceProvider : IAccessible, IDisposable
    {
        #region Public methods

        public void         Dispose()
        {
            this.SutConnectInstance.Dispose();
            // Cleared so that later readers see null rather than a disposed instance.
            this.SutConnectInstance = null;
        }

        #endregion

        #region Attributes

        public SutConnect   SutConnectInstance = new SutConnect();

        #endregion
    }
}

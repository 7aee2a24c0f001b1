// Stand-in for the FDT frame's COM interop types (namespace Jigfdt.COMInterop): the property bag
// persistence the frame uses to load and save a DTM instance. Only the members the kernel
// implements or calls are declared.
namespace Jigfdt.COMInterop
{
    using System;

    public interface UCOMIErrorLog
    {
        void AddError(string propertyName, string description);
    }

    public interface UCOMIPropertyBag
    {
        void Read(string propertyName, out object value, UCOMIErrorLog errorLog);
        void Write(string propertyName, ref object value);
    }

    public interface UCOMIPersist
    {
        void GetClassID(out Guid pClassID);
    }

    public interface UCOMIPersistPropertyBag : UCOMIPersist
    {
        void InitNew();
        void Load(UCOMIPropertyBag pPropBag, UCOMIErrorLog pErrorLog);
        void Save(UCOMIPropertyBag pPropBag, bool fClearDirty, bool fSaveAllProperties);
    }
}

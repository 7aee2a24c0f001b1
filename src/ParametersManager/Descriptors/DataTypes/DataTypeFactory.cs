namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Builds data types of one kind, named by the "type" of a model's data type element.
    /// </summary>
    public abstract class DataTypeFactory
    {
        protected DataTypeFactory(string myName)
        {
            this.Name = myName;
        }

        public string Name { get; }

        public abstract IDataType InstantiateDataType(string dataTypeId);
    }
}

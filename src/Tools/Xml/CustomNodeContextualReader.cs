/*
 * Extends CustomNodeReader with a read-only context value, fixed at construction, that derived
 * readers reach through Context while parsing. The constructor is protected, so only subclasses
 * can be created.
 */
namespace Tools.Xml
{

    public class CustomNodeContextualReader<ContextType> : CustomNodeReader
    {
        private readonly ContextType context;

        protected const string _FunctionNameCustomNodeContextualReader = "CustomNodeContextualReader";

        protected const string _ParameterNameMyLoadingContext = "myLoadingContext";

        protected CustomNodeContextualReader(string myName, ContextType myReaderContext)
            : base(myName)
        {
            this.context = myReaderContext;
        }

        protected ContextType Context {
            get { return this.context; }
        }
    }
}

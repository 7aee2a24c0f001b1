/*
 * Base class for pull-style XML parsing in which each reader handles one element and hands its
 * child elements to other readers. Read drives a fixed sequence of virtual hooks and events:
 * StartRead, ReadRoot, then ReadChilds when child readers are registered, then EndRead, whose
 * result is returned. Child readers come from registered IReaderProvider objects. For each child
 * element, ReadChilds asks FindMatchingRegisteredReader which provider accepts it, takes a reader
 * from that provider, runs it on a subtree of the same XmlReader, and returns it. Providers decide
 * whether a reader is shared or created per call.
 */
namespace Tools.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Xml;


    public class CustomNodeReader
    {
        /// <summary>
        /// Set only for the duration of Read and null otherwise; the NodeType, NodeName and
        /// GetAttributeValue helpers all read through it.
        /// </summary>
        private XmlReader providedXmlReader;

        /// <summary>
        /// Set by RegisterChildReader and cleared when the last provider is unregistered; derived
        /// classes can also set it through HasChilds. Read calls ReadChilds only when it is true.
        /// </summary>
        private bool hasChilds;
        /// <summary>
        /// True only between the start and end of Read; exposed through IsReading.
        /// </summary>
        private bool isReading;

        #region -   Name   -
        /// <summary>
        /// name corresponding to this reader.
        /// </summary>
        private readonly string readerName = string.Empty;
        #endregion

        #region -  Registered child readers  -
        
        /// <summary>
        /// Order matters: FindMatchingRegisteredReader tries entries in registration order and
        /// takes the first that matches.
        /// </summary>
        private readonly List<ReaderData> registeredReaderDatas = new List<ReaderData>();

        /// <summary>
        /// One shared matcher serves as the predicate for List.Exists and List.Find. Callers first
        /// set MyReaderProvider and then pass ReaderDataMatches, so those two steps must stay
        /// together.
        /// </summary>
        protected readonly ReaderProviderMatcher readerProviderMatcher = new ReaderProviderMatcher();

        protected class ReaderProviderMatcher {
            private IReaderProvider readerProvider;

            public IReaderProvider MyReaderProvider {
                get { return this.readerProvider; }
                set { this.readerProvider = value; }
            }

            public bool ReaderDataMatches(ReaderData readerData) {
                bool matches = false;

                // Compares by reference, since == on an interface type is reference equality; two
                // distinct providers with identical settings can therefore both be registered.
                if(readerData.readerProvider == this.MyReaderProvider) {
                    matches = true;
                }

                return matches;
            }
        }

        /// <summary>
        /// Pairs a provider with an optional callback that receives the child reader's EndRead
        /// result.
        /// </summary>
        protected class ReaderData {

            public readonly IReaderProvider readerProvider;
            public EndReadDataProcessorDelegate endReadDataProcessorDelegate;

            public ReaderData(IReaderProvider myReaderProvider, EndReadDataProcessorDelegate myEndReadDataProcessorDelegate) {
                this.readerProvider = myReaderProvider;
                this.endReadDataProcessorDelegate = myEndReadDataProcessorDelegate;
            }
        }
        #endregion



        protected bool HasChilds {
            get { return this.hasChilds; }
            set { this.hasChilds = value; }
        }

        protected XmlReader ProvidedXmlReader {
            get { return this.providedXmlReader; }
        }



        #region -   Name   -
        /// <summary>
        /// name corresponding to this reader.
        /// </summary>
        public virtual string Name {
            get { return this.readerName; }
        }
        #endregion



        /// <summary>
        /// Each stage's event fires right after its virtual hook, so subscribers see the state the
        /// hook left behind.
        /// </summary>
        public event ReadStartedEventHandler ReadingStarted;

        /// <summary>
        /// here your can begin something when reading starts.
        /// </summary>
        protected virtual void StartRead()
        {
            // empty
        }




        protected const string _FunctionNameReadRoot = "ReadRoot";

        public event RootReadEventHandler RootRead;

        /// <summary>
        /// Runs while the reader sits on the element being read, so overrides can take attributes
        /// through GetAttributeValue before any child is visited.
        /// </summary>
        protected virtual void ReadRoot()
        {
        }




        /// <summary>
        /// ChildsReadingStarted and ChildsReadingEnded bracket the whole child loop. The per-child
        /// pair fires only for elements that a registered reader handles.
        /// </summary>
        public event ChildsReadingStartedEventHandler ChildsReadingStarted;
        public event ChildsReadingEndedEventHandler ChildsReadingEnded;


        public event ChildReadingStartedEventHandler ChildReadingStarted;
        public event ChildReadingEndedEventHandler ChildReadingEnded;

        /// <summary>
        /// Walks the nodes after the current element until Read returns false, which inside a
        /// child's subtree reader happens at the element's end. Each element goes to the first
        /// matching registered reader, or is skipped whole with its descendants when none matches,
        /// so only direct children are visited here.
        /// </summary>
        protected void ReadChilds()
        {
            if (this.ChildsReadingStarted != null) {
                ChildsReadingStarted(this.providedXmlReader);
            }
            // Moves off the parent element onto its first child node. For an empty element read
            // through a subtree reader this returns false, and the loop never runs.
            bool readMore = this.ProvidedXmlReader.Read();
            while (readMore)
            {
                if (this.NodeType == XmlNodeType.Element)
                {
                    // Called only for element nodes, so the XML-declaration branch inside it does
                    // not apply on this path.
                    ReaderData readerData = this.FindMatchingRegisteredReader();
                    if (readerData != null)
                    {
                        // ReadSubtree confines the child reader to this element and its
                        // descendants, so it cannot read past its own element.
                        using (XmlReader childXmlReader = this.ProvidedXmlReader.ReadSubtree()) {
                            // The first Read places the subtree reader on the element itself; if
                            // it fails, nothing is delegated.
                            if (childXmlReader.Read())
                            {
                                // This may be a different instance from the one borrowed during
                                // matching: a dynamic provider creates a new reader whenever its
                                // count is back at zero.
                                CustomNodeReader targetReader = readerData.readerProvider.GetReader();
                                if (this.ChildReadingStarted != null) {
                                    this.ChildReadingStarted(this.providedXmlReader, readerData.readerProvider);
                                }
                                // Order per child: Initialize, Read and Release on the reader,
                                // then ReleaseReader on the provider. Only after that do the
                                // callback, ChildEndRead and ChildReadingEnded run, each receiving
                                // the child's EndRead result.
                                targetReader.Initialize();
                                object childEndReadData = targetReader.Read(childXmlReader);
                                targetReader.Release();
                                readerData.readerProvider.ReleaseReader();
                                if (readerData.endReadDataProcessorDelegate != null)
                                {
                                    readerData.endReadDataProcessorDelegate(childEndReadData);
                                }

                                this.ChildEndRead(readerData.readerProvider, childEndReadData);

                                if (this.ChildReadingEnded != null) {
                                    this.ChildReadingEnded(this.providedXmlReader, readerData.readerProvider, childEndReadData);
                                }
                            }
                            childXmlReader.Close();
                        }
                    }
                    else
                    {
                        // Skip already lands on the node after the element, so the loop continues
                        // without another Read, which would step over that node. EOF ends the loop
                        // once the input is used up.
                        this.ProvidedXmlReader.Skip();
                        readMore = !this.ProvidedXmlReader.EOF;
                        continue;
                    }
                }
                // After the subtree is closed, this Read moves past the child's end. Non-element
                // nodes are passed over by this same call; elements nobody matches are skipped whole above.
                readMore = this.ProvidedXmlReader.Read();
            }
            if (this.ChildsReadingEnded != null) {
                ChildsReadingEnded(this.providedXmlReader);
            }
        }

        protected const string _FunctionNameChildEndRead = "ChildEndRead";

        protected const string _ParameterNameChildEndReadData = "childEndReadData";

        /// <summary>
        /// Receives each handled child's EndRead result in document order. The base does nothing,
        /// so a derived reader gathers child results by overriding it.
        /// </summary>
        protected virtual void ChildEndRead(IReaderProvider readerProvider, object childEndReadData)
        {
        }




        protected const string _FunctionNameEndRead = "EndRead";

        public event ReadEndedEventHandler ReadEnded;

        /// <summary>
        /// The value returned here becomes the result of Read. For a child reader it is also the
        /// data passed to the parent's callback, ChildEndRead and ChildReadingEnded. The base
        /// returns null.
        /// </summary>
        protected virtual object EndRead()
        {
            return null;
        }








        protected const string _FunctionNameRead = "Read";

        protected const string _ParameterNameXmlReader = "xmlReader";

        /// <summary>
        /// One Read at a time per instance: it stores the given XmlReader in a field and sets that
        /// field back to null at the end.
        /// </summary>
        public object Read(XmlReader xmlReader)
        {
            this.isReading = true;

            this.providedXmlReader = xmlReader;

            // On a fresh reader, MoveToContent skips the declaration, comments and whitespace and
            // stops on the root element. A subtree reader from ReadChilds is already on its
            // element and is left alone.
            if (this.providedXmlReader.ReadState == ReadState.Initial)
            {
                this.providedXmlReader.MoveToContent();
            }

            this.StartRead();
            if (this.ReadingStarted != null) {
                ReadingStarted(this.providedXmlReader);
            }

            this.ReadRoot();
            if (this.RootRead != null) {
                RootRead(this.providedXmlReader);
            }

            // With no registered child reader the children are not read here, and the position
            // after ReadRoot is whatever the hooks left.
            if (this.HasChilds)
            {
                this.ReadChilds();
            }

            object loadedObject = this.EndRead();
            if (this.ReadEnded != null) {
                this.ReadEnded(this.providedXmlReader, loadedObject);
            }

            // These resets run only when every step above returns normally.
            this.providedXmlReader = null;
            this.isReading = false;
            return loadedObject;
        }




        protected XmlNodeType NodeType
        {
            get { return _GetNodeType(this.ProvidedXmlReader); }
        }

        /// <summary>
        /// Returns XmlNodeType.None when no reader is set, such as outside Read.
        /// </summary>
        protected static XmlNodeType _GetNodeType(XmlReader xmlReader)
        {
            XmlNodeType result = XmlNodeType.None;
            if (xmlReader != null)
            {
                result = xmlReader.NodeType;
            }
            return result;
        }



        protected string NodeName
        {
            get { return _GetNodeName(this.ProvidedXmlReader); }
        }

        public bool IsReading
        {
            get { return this.isReading; }
        }

        /// <summary>
        /// Returns null when no reader is set, such as outside Read.
        /// </summary>
        protected static string _GetNodeName(XmlReader xmlReader)
        {
            string result = null;
            if (xmlReader != null)
            {
                result = xmlReader.Name;
            }
            return result;
        }




        protected const string _FunctionNameGetAttributeValue = "GetAttributeValue";

        /// <summary>
        /// A null or empty name returns null without touching the reader. Otherwise the XmlReader
        /// indexer returns null for an attribute the current element lacks, so call it while
        /// positioned on an element, as in ReadRoot.
        /// </summary>
        protected string GetAttributeValue(string attributeName)
        {
            string result = null;
            if (!string.IsNullOrEmpty(attributeName))
            {
                result = this.ProvidedXmlReader[attributeName];
            }
            return result;
        }



        protected const string _FunctionNameCustomNodeReader = "CustomNodeReader";

        protected const string _ParameterNameMyName = "myName";

        /// <summary>
        /// The name is fixed here and returned by Name.
        /// </summary>
        public CustomNodeReader(string myName)
        {
            this.readerName = myName;
        }




        public delegate void ReadStartedEventHandler(XmlReader xmlReader);

        public delegate void RootReadEventHandler(XmlReader xmlReader);

        public delegate void ChildsReadingStartedEventHandler(XmlReader xmlReader);
        public delegate void ChildsReadingEndedEventHandler(XmlReader xmlReader);

        public delegate void ChildReadingStartedEventHandler(XmlReader xmlReader, IReaderProvider readerProvider);
        public delegate void ChildReadingEndedEventHandler(XmlReader xmlReader, IReaderProvider readerProvider, object childEndReadData);

        public delegate void EndReadDataProcessorDelegate(object loadData);

        public delegate void ReadEndedEventHandler(XmlReader xmlReader, object endReadData);





        #region -  Initialization / release  -
        /// <summary>
        /// ReadChilds calls these on a child reader just before and after its Read; a reader used
        /// any other way gets these calls only if its caller makes them.
        /// </summary>
        public virtual void Initialize() { }

        public virtual void Release() { }
        #endregion



        protected const string _ParameterNameReaderProvider = "readerProvider";

        public void RegisterChildReader(IReaderProvider readerProvider)
        {
            this.RegisterChildReader(readerProvider, null);
        }

        /// <summary>
        /// A provider already present by reference is ignored even when a different callback is
        /// passed, so the first callback stays in effect.
        /// </summary>
        public void RegisterChildReader(IReaderProvider readerProvider, EndReadDataProcessorDelegate endReadDataProcessorDelegate)
        {
            this.readerProviderMatcher.MyReaderProvider = readerProvider;
            if (!this.registeredReaderDatas.Exists(this.readerProviderMatcher.ReaderDataMatches))
            {
                this.registeredReaderDatas.Add(new ReaderData(readerProvider, endReadDataProcessorDelegate));
                this.HasChilds = true;
            }
        }



        protected const string _FunctionNameRegisterChildReader = "RegisterChildReader";	

        protected const string _ParameterNameAttributeName = "attributeName";

        /// <summary>
        /// Removes this provider's entry if present and clears hasChilds once none remain; an
        /// unknown provider is a silent no-op.
        /// </summary>
        public void UnregisterChildReader(IReaderProvider readerProvider)
        {
            this.readerProviderMatcher.MyReaderProvider = readerProvider;
            ReaderData uselessLoaderData = this.registeredReaderDatas.Find(this.readerProviderMatcher.ReaderDataMatches);
            if (uselessLoaderData != null)
            {
                this.registeredReaderDatas.Remove(uselessLoaderData);
                if (this.registeredReaderDatas.Count <= 0)
                {
                    this.hasChilds = false;
                }
            }
        }

        protected const string _FunctionNameUnregisterChildReader = "UnregisterChildReader";	

        /// <summary>
        /// Removes every provider and its callback at once.
        /// </summary>
        public void UnregisterChildReaders()
        {
            this.registeredReaderDatas.Clear();
            this.hasChilds = false;
        }

        protected const string _FunctionNameUnregisterChildReaders = "UnregisterChildReaders";	







        protected const string _ErrorMsgNullParameter = "{0}-{1} : null is not allowed for parameter : \"{2}\".";

        protected const string _ErrorMsgCanNotRegisterReaderWhileReading = "{0}-{1} : can't register a reader while reading.";

        protected const string _ErrorMsgReaderProviderAlreadyRegistered = "{0}-{1} : this ReaderProvider is already registered : \"{2}\".";

        protected const string _ErrorMsgCanNotUnregisterReaderWhileReading = "{0}-{1} : can't unregister a reader while loading.";

        protected const string _ErrorMsgCanNotUnregisterUnregisteredReader = "{0}-{1} : can't unregister the not registered reader : \"{2}\".";





        protected const string _ErrorMsgNodeNameNullOrEmptyWithCheckAsked = "{0}-{1} : this ReaderProvider node name can't be null or empty when MustCheckNodeName return true : \"{2}\".";

        protected const string _ErrorMsgProvidedReaderIsNull = "{0}-{1} : the loader from this ReaderProvider can't be null : \"{2}\".";




        protected const string _FunctionNameFindMatchingRegisteredReader = "FindMatchingRegisteredReader";

        /// <summary>
        /// Tests the current node against each provider in registration order. A provider qualifies
        /// only if at least one check applies to it: the declaration check when the node is an XML
        /// declaration, the name check when MustCheckNodeName is set, and the CanRead check when
        /// MustCheckWithCanLoad is set. Checks run in that order and stop once one fails. Example:
        /// with provider A checking the name item and provider B with no flags, an element named
        /// item picks A. An element named other fails A, and B never qualifies, so null is
        /// returned.
        /// </summary>
        protected ReaderData FindMatchingRegisteredReader()
        {
			ReaderData targetLoaderData = null;

            string nodeName = this.NodeName;
            int registeredReadersCount = this.registeredReaderDatas.Count;
	        for(int registeredReaderIndex = 0; registeredReaderIndex < registeredReadersCount; registeredReaderIndex++) {
		        ReaderData registeredReaderData = this.registeredReaderDatas[registeredReaderIndex];

                bool canLoadNode = true;
                bool readersConditionMet = false;
                if(this.ProvidedXmlReader.NodeType == XmlNodeType.XmlDeclaration) {
                    readersConditionMet = true;
                    canLoadNode &= registeredReaderData.readerProvider.CanHandleXmlDeclarationNode();
                }

                if(registeredReaderData.readerProvider.MustCheckNodeName && canLoadNode) {
                    readersConditionMet = true;
                    string registeredNodeName = registeredReaderData.readerProvider.NodeName;
                    // string.Equals is ordinal and case-sensitive, so Item does not match item.
                    canLoadNode &= registeredNodeName.Equals(nodeName);
                }

                if(registeredReaderData.readerProvider.MustCheckWithCanLoad && canLoadNode) {
                    readersConditionMet = true;
                    // The reader is borrowed only to call CanRead on the parent's XmlReader, which
                    // still sits on the candidate element, and is returned at once. CanRead must
                    // leave the position alone, or the later subtree read would start elsewhere.
                    CustomNodeReader targetReader = registeredReaderData.readerProvider.GetReader();
                    canLoadNode &= targetReader.CanRead(this.ProvidedXmlReader);
                    registeredReaderData.readerProvider.ReleaseReader();
                }

                if(readersConditionMet) {
                    if(canLoadNode) {
                        targetLoaderData = registeredReaderData;
                        break;
                    }
                }
	        }

			return targetLoaderData;
        }



        protected const string _FunctionNameCanRead = "CanRead";

        /// <summary>
        /// The base answer is false, so a provider with MustCheckWithCanLoad set never matches
        /// unless its reader overrides this.
        /// </summary>
        public virtual bool CanRead(XmlReader xmlReader)
        {
            return false;
        }







        /// <summary>
        /// Shared base for providers: holds the match settings read by FindMatchingRegisteredReader
        /// and leaves getting and returning readers to subclasses. All settings default to false or
        /// null, so a provider matches no element until at least one is turned on.
        /// </summary>
        public abstract class ReaderProviderBase : IReaderProvider
        {
            protected bool mustCheckNodeName;
            private string nodeName;
            protected bool mustCheckWithCanLoad;
            /// <summary>
            /// Only subclasses can set this field; CanHandleXmlDeclarationNode returns it
            /// unchanged.
            /// </summary>
            protected bool canHandleXmlDeclarationNode;

            #region IReaderProvider Members

            public abstract CustomNodeReader GetReader();
            public abstract void ReleaseReader();

            public bool MustCheckNodeName {
                get { return this.mustCheckNodeName; }
                set { this.mustCheckNodeName = value; }
            }

            public string NodeName {
                get { return this.nodeName; }
                set { this.nodeName = value; }
            }

            public bool MustCheckWithCanLoad {
                get { return this.mustCheckWithCanLoad; }
                set { this.mustCheckWithCanLoad = value; }
            }

            public bool CanHandleXmlDeclarationNode() {
                return this.canHandleXmlDeclarationNode;
            }

            #endregion

            #region -  Messages  -
            protected const string _FunctionNameGetReader = "GetReader";
            protected const string _ErrorMsgReaderAlreadyGot = "{0}-{1} : GetReader has already been called. Call ReleaseReader before call GetReader again.";

            protected const string _ErrorMsgReaderNotGot = "{0}-{1} : GetReader has not been called. Call GetReader before call ReleaseReader.";

            protected const string _FunctionNameReleaseReader = "ReleaseReader";	
            #endregion
        }


        /// <summary>
        /// Adds a context object, fixed at construction, to a provider; GetReader and ReleaseReader
        /// are still left to subclasses.
        /// </summary>
        public abstract class ContextualReaderProviderBase<ContextType> : ReaderProviderBase where ContextType : class
        {
            private readonly ContextType readerContext;

            public ContextualReaderProviderBase(ContextType myReaderContext)
            {
                this.readerContext = myReaderContext;
            }

            public ContextType ReaderContext
            {
                get { return this.readerContext; }
            }

        }


        /// <summary>
        /// An abstract class used to define an IReaderProvider which will create a new Reader at each GetReader call(main difference from ContextualReaderProviderBase)
        /// 
        /// Created reader will be stored in the Reader property and can be adjusted with provide values
        /// </summary>
        public abstract class ContextualDynamicReaderProviderBase<ContextType> : ReaderProviderBase where ContextType : class
        {
            private CustomNodeReader reader;
            private readonly ContextType readerContext;

            /// <summary>
            /// Number of GetReader calls not yet matched by ReleaseReader. A reader is created when
            /// the count rises from zero and may be destroyed when it falls back to zero.
            /// </summary>
            private int getReaderCallsCount;

            private bool checkForGetReleaseSynchronization = true;

            /// <summary>
            /// Both flags default to false: a second GetReader before a release gets null, and the
            /// reader is destroyed on the last release.
            /// </summary>
            private bool allowMultipleGet;

            private bool allowPersistentReader;

            public ContextualDynamicReaderProviderBase(ContextType myReaderContext)
            {
                this.readerContext = myReaderContext;
            }

            ~ContextualDynamicReaderProviderBase()
            {

            }

            #region -  Used data  -
            protected ContextType ReaderContext
            {
                get { return this.readerContext; }
            }



            /// <summary>
            /// The protected setter lets a subclass swap the held reader. GetReader hands out the
            /// new one while the count is above zero and AllowMultipleGet is set.
            /// </summary>
            protected CustomNodeReader Reader
            {
                get { return this.reader; }
                set { this.reader = value; }
            }
            #endregion

            #region -  Sync flags  -

            protected bool AllowMultipleGet
            {
                get { return this.allowMultipleGet; }
                set { this.allowMultipleGet = value; }
            }

            protected bool CheckForGetReleaseSynchronization
            {
                get { return this.checkForGetReleaseSynchronization; }
                set { this.checkForGetReleaseSynchronization = value; }
            }

            /// <summary>
            /// if true reader is persistent and it won't be destroyed when ReleaseReader is called
            /// (the same instance is sent for each call to GetReader()) <br />
            /// 
            /// if false new reader is created on each GetReacder() call and destroyed on ReleaseReader() call.
            /// </summary>
            protected bool AllowPersistentReader
            {
                get { return this.allowPersistentReader; }
                set { this.allowPersistentReader = value; }
            }

            #endregion







            #region  ReaderProviderBase

            /// <summary>
            /// At count zero, a new reader always comes from CreateReader, whatever
            /// AllowPersistentReader says, and replaces the one held before. At a nonzero count,
            /// the held reader is returned again only when AllowMultipleGet is true; otherwise null
            /// is returned and the count stays the same. Example with AllowMultipleGet false: Get
            /// returns R and the count is 1, a second Get returns null, and Release brings the
            /// count to 0 and destroys R.
            /// </summary>
            public override CustomNodeReader GetReader()
            {
                CustomNodeReader returnedReader = null;

                if (this.getReaderCallsCount == 0)
                {
                    this.reader = this.CreateReader();
                    returnedReader = this.reader;

                    this.getReaderCallsCount++;
                }
                else
                {
                    if (this.AllowMultipleGet)
                    {
                        returnedReader = this.reader;

                        this.getReaderCallsCount++;
                    }
                    else
                    {
                        // can't get the reader
                    }
                }

                return returnedReader;
            }

            /// <summary>
            /// Extra calls at count zero are ignored. When the count reaches zero, DestroyReader
            /// runs unless AllowPersistentReader is true, in which case the last reader stays in
            /// Reader until the next GetReader at count zero replaces it. Example with
            /// AllowMultipleGet true: Get, Get, Release leaves the count at 1 with the reader in
            /// place, and a second Release destroys it.
            /// </summary>
            public override void ReleaseReader()
            {
                if (this.getReaderCallsCount > 0)
                {
                    this.getReaderCallsCount--;
                    if (this.getReaderCallsCount == 0)
                    {
                        if (!this.AllowPersistentReader) {
                            this.DestroyReader();
                        }
                    }
                }
            }

            #endregion


            /// <summary>
            /// Called by GetReader each time the count is zero; whatever it returns, null included,
            /// is stored in Reader and handed out.
            /// </summary>
            protected abstract CustomNodeReader CreateReader();

            /// <summary>
            /// a simple destroy by default sets the Reader field to null <br />
            /// 
            /// but it allows you to execute some kind of "Reader.Release" before detaching the reader.
            /// </summary>
            protected virtual void DestroyReader()
            {
                this.reader = null;
            }

            #region -  Messages  -
            protected const string _ErrorMsgReaderNotCreated = "{0}-{1} : reader has not been created.";

            protected const string _ErrorMsgReaderNotDestroyed = "{0}-{1} : warning : reader should have been destroyed before re-create it.";



            protected const string _ErrorMsgMultipleGetCallsNotAllowed = "{0}-{1} : multiple calls to this function are not allowed, call ReleaseReader before.";

            protected const string _ErrorMsgTooManyCallsToRelease = "{0}-{1} : more calls to ReleaseReader than calls to GetReader.";

            protected const string _ErrorMsgNotEnoughCallsToRelease = "{0}-{1} : less calls to ReleaseReader than calls to GetReader.";

            protected const string _FunctionNameContextualDynamicReaderProviderBase = "ContextualDynamicReaderProviderBase";	
            #endregion
        } 


        /// <summary>
        /// Hands out the one reader it was given on every call and ignores ReleaseReader, so the
        /// same instance serves every match and every child element. It turns on no match setting
        /// itself, so one must be set before it can be chosen.
        /// </summary>
        public class StaticReaderProvider : ReaderProviderBase
        {
            protected CustomNodeReader staticReader;

            public StaticReaderProvider(CustomNodeReader reader)
            {
                this.SetReader(reader);
            }

            /// <summary>
            /// Replaces the reader for all later GetReader calls; null is accepted and stored.
            /// </summary>
            public void SetReader(CustomNodeReader reader)
            {
                this.staticReader = reader;
            }

            public override CustomNodeReader GetReader()
            {
                return this.staticReader;
            }

            public override void ReleaseReader()
            {
            }
            #region -  Messages  -
            protected const string _FunctionNameSetReader = "SetReader";

            protected const string _ErrorMsgCanNotChangeGottenReader = "{0}-{1} : can not change reader while it is used.";
            #endregion
        }


        /// <summary>
        /// Turns on the name check, so elements whose name equals myNodeName exactly are handed to
        /// myReader.
        /// </summary>
        public class StaticReaderProviderFromName : StaticReaderProvider
        {
            public StaticReaderProviderFromName(CustomNodeReader myReader, string myNodeName)
                : base(myReader)
            {
                this.NodeName = myNodeName;
                this.MustCheckNodeName = true;
            }
        }


        /// <summary>
        /// Contract used by CustomNodeReader: FindMatchingRegisteredReader reads the match
        /// settings, and each GetReader call made there or in ReadChilds is followed by
        /// ReleaseReader.
        /// </summary>
        public interface IReaderProvider
        {
            /// <summary>
            /// Returns this provider reader which can be a new some kind.
            /// </summary>
            CustomNodeReader GetReader();
            void ReleaseReader();

            #region -  Runtime modification arguments  -
            /// <summary>
            /// if true the node name will be checked with NodeName value<br />
            /// (if this reader is specialized for some kind of node use it) <br />
            /// 
            /// <remarks>
            /// use it to specify a node name which will be managed by this reader
            /// </remarks>
            /// </summary>
            bool MustCheckNodeName { get; }
            /// <summary>
            /// node name which will be tested with the node name from xml file if MustCheckNodeName return true. <br />
            /// 
            /// (see MustCheckNodeName)
            /// </summary>
            string NodeName { get; }

            /// <summary>
            /// if true then checks if GetReader().CanRead() return true.
            /// </summary>
            bool MustCheckWithCanLoad { get; }
            #endregion


            #region -  Runtime modification methods  -
            /// <summary>
            /// Consulted only when the current node is an XML declaration; returning false makes
            /// the provider reject such a node.
            /// </summary>
            bool CanHandleXmlDeclarationNode();
            #endregion
        }
    }
}

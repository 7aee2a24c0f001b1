using System;

namespace GUIManager.Common
{
    /// <summary>
    /// What the GUI manager knows of one panel: the panel's class, the class of its business
    /// presenter and the panel's configuration (an XML fragment handed to panel and presenter).
    /// </summary>
    public class PanelData
    {
        public PanelData(string id, Type panelType, Type presenterType, string configuration)
        {
            Id = id;
            PanelType = panelType;
            PresenterType = presenterType;
            Configuration = configuration;
        }

        public string Id { get; }

        public Type PanelType { get; }

        public Type PresenterType { get; }

        public string Configuration { get; }

        /// <summary>The panel's business presenter once the GUI manager has created it; null before.</summary>
        public GUILibraryInterfaces.UIPresenter.BusinessPresenter Presenter { get; set; }
    }
}

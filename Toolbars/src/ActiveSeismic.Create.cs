/*
 * Wires the ActiveSeismic control into the host application. OnCreate stores the application,
 * subscribes to the document's open and new events and to the focus map's active-view events,
 * hooks the combo box selection handler, and registers the control with the shared controller. It
 * then looks up seismic data. The active-view subscriptions are bound to the map object that has
 * focus at the time of the call.
 */
using System;

using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using UtilCS;

namespace Toolbars
{
    public partial class ActiveSeismic
    {
        public override void OnCreate(object hook)
        {
            Logger.log("Entered ActiveSeismic.OnCreate()");
            // With no hook, nothing is subscribed and the control stays unwired.
            if (hook == null)
                return;
            m_application = hook as IApplication;

            // Casting the document to its event interface gives access to OpenDocument and
            // NewDocument.
            m_docEvents = m_application.Document as IDocumentEvents_Event;
            m_docEvents.OpenDocument += new IDocumentEvents_OpenDocumentEventHandler(OnOpenDocument);
            m_docEvents.NewDocument += new IDocumentEvents_NewDocumentEventHandler(OnNewDocument);
            setUpActiveViewEvents();

            comboBox.SelectedValueChanged += new EventHandler(comboBox_SelectedValueChanged);
            // STController.Instance is null until Initialize.initializeMx has run, so that call
            // must come before this line.
            STController.Instance.ActiveSeismicLabel = this;
            findSeismic();
            Logger.log("Leaving ActiveSeismic.OnCreate()");
        }

        /// <summary>
        /// Attaches the three handlers to the focus map's active-view events; the twin of
        /// removeActiveViewEvents.
        /// </summary>
        private void setUpActiveViewEvents()
        {
            Logger.log("Entered ActiveSeismic.setUpActiveViewEvents()");
            // The handlers attach to this particular map object, not to whichever map gets focus
            // later.
            IActiveViewEvents_Event docActEvents = (IActiveViewEvents_Event)((IMxDocument)m_application.Document).FocusMap;
            m_ActiveViewEventsContentsChanged = new IActiveViewEvents_ContentsChangedEventHandler(OnActiveViewEventsContentsChanged);
            m_ActiveViewEventsItemAdded = new IActiveViewEvents_ItemAddedEventHandler(OnActiveViewEventsItemAdded);
            m_ActiveViewEventsItemDeleted = new IActiveViewEvents_ItemDeletedEventHandler(OnActiveViewEventsItemDeleted);
            docActEvents.ContentsChanged += m_ActiveViewEventsContentsChanged;
            docActEvents.ItemAdded += m_ActiveViewEventsItemAdded;
            docActEvents.ItemDeleted += m_ActiveViewEventsItemDeleted;
            // The event source is stored alongside the handler fields, so both are on hand when
            // the subscriptions are taken off.
            m_activeViewEvents = docActEvents;
            Logger.log("Leaving ActiveSeismic.setUpActiveViewEvents()");
        }
    }
}

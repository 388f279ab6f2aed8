/*
 * Loads the profile views that a device DLL supplies and lets the user switch between them from a
 * toolstrip. SeedChanged does the main work: it closes the old views, asks the device's DLL (or a
 * default DLL) for new views, adds them hidden to the content panel, builds a dropdown when there
 * are several, and selects one. CurrentViewIndex performs each switch and records the chosen index
 * per seed, a map that LoadViewsStatus and SaveViewsStatus keep in ViewsStatus.xml. InitData or a
 * NewProfileData event must supply controller and profile before SeedChanged acts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using Zalvazo.ProfileEvents;
using Zalvazo.Interfaces;
using Zalvazo.Helpers;
using Zalvazo.DeviceSeeds;
using Zalvazo.File;
using BraveRia.Schema.SD;


namespace Zalvazo.ProfileEditor_Control
{
    /// <summary>
    /// Toolstrip button that remembers which view index it selects; ViewButtonClicked reads that
    /// index, and CurrentViewIndex highlights the button of the active view.
    /// </summary>
    class ToolStripViewButton : ToolStripButton
    {
        int iIndex;
        bool bHighlight = false;
        Color cHighlight = Color.LightBlue;
        Color cDefault;
        public int ViewIndex {
            get {
                return iIndex;
            }
        }

        public ToolStripViewButton(int ViewIndex)
        {
            iIndex = ViewIndex;
        }

        public bool Highlight {
            set {
                // Every set first restores cDefault. Only a change from off to on then records the
                // colour the item reports and paints cHighlight, so setting true twice keeps the
                // highlight and setting false leaves the restored colour.
                BackColor = cDefault;
                if (!bHighlight && value) {
                    cDefault = BackColor;
                    BackColor = cHighlight;
                }
                bHighlight = value;
            }
        }

    }

    /// <summary>
    /// Handles incoming events and calls on view functions such as 'show next view'.
    /// </summary>
    class ViewManager
    {
        /// <summary>
        /// These are fixed positions in tsToolStrip, and item 4 must be a ToolStripSplitButton
        /// because CurrentViewIndex and ViewDropDown cast it to one.
        /// </summary>
        public const int DropDownButtonIndex = 4;
        const int InsertButtonIndex = 5;
        /// <summary>
        /// With a limit of 1, any device with two or more views gets the dropdown.
        /// </summary>
        const int MaximumToolStripViewButtons = 1;
        /// <summary>
        /// Last profile-button state received from events; SeedChanged broadcasts it again after
        /// every reload.
        /// </summary>
        bool m_profileButtonState = false;
        /// <summary>
        /// Alias and balias of the views currently shown, kept so that a language change can reload
        /// the same views.
        /// </summary>
        Guid m_showingAlias = Guid.Empty;
        Guid m_showingBalias = Guid.Empty;
        /// <summary>
        /// Maps a seed Guid to the view index last chosen for it.
        /// </summary>
        Dictionary<Guid, Int32> SeedViewStatus = new Dictionary<Guid,int>();

        const string xmlViewsStatus = "ViewsStatus.xml";

        ReadOnlyCollection<IProfileView> readOnlyViews;
        ToolStripContainer tscToolStripContainer;
        ToolStrip tsToolStrip;
        Profile pProfile;
        Controller cController;
        MainForm mParent;

        /// <summary>
        /// Are the views being shown or are we showing the 'No views available'.
        /// </summary>
        public bool ViewsVisible
        {
            get { return m_ViewsVisible; }
            set
            {
                m_ViewsVisible = value;
                // The flag is always stored but only applied when views exist and one is selected;
                // otherwise the next CurrentViewIndex change applies it.
                if (readOnlyViews == null) return;
                if (readOnlyViews.Count <= 0) return;
                if (CurrentViewIndex < 0) return;
                PR("Number of views = " + readOnlyViews.Count);
                PR("Requesting view: " + CurrentViewIndex);
                readOnlyViews[CurrentViewIndex].Visible = m_ViewsVisible;
                PR("View now visible");
            }
        }

        /// <summary>
        /// Are the views on the toolstrip (one or many).
        /// </summary>
        public bool ViewsOnTheToolbar
        {
            get
            {
                // True only when there is more than one view, the case where a view selector is
                // shown.
                if (readOnlyViews != null) return (1 >= readOnlyViews.Count) ? false : true;
                return false;
            }
        }

        bool m_ViewsVisible = false;
        int iCurrentView = -1;
        int CurrentViewIndex
        {
            get { return iCurrentView; }
            set
            {
                // readOnlyViews must not be null here. Setting the current index again does
                // nothing, and an out-of-range value, -1 included, hides the current view and
                // leaves no selection.
                if( value >= 0 && value < readOnlyViews.Count) {
                    if( value == iCurrentView ) return;
                    ToolStripSplitButton tsbDropDownButton = tsToolStrip.Items[DropDownButtonIndex] as ToolStripSplitButton;
                    ToolStripDropDown dropDown = tsbDropDownButton.DropDown;
                    ToolStripViewButton ThisButton = null;
                    tsToolStrip.Items[DropDownButtonIndex].Image = readOnlyViews[value].ViewIcon.ToBitmap();

                    // ViewDropDown adds items in view order, so a view index is also its dropdown
                    // item index; the old item loses its highlight before the new one gets it.
                    if (iCurrentView != -1) ThisButton = dropDown.Items[iCurrentView] as ToolStripViewButton;
                    if( ThisButton != null) ThisButton.Highlight = false;

                    if(value < dropDown.Items.Count ) ThisButton = dropDown.Items[value] as ToolStripViewButton;
                    if( ThisButton != null ) ThisButton.Highlight = true;

                    // The incoming view is shown (when ViewsVisible is on) and focused before the
                    // outgoing view is hidden.
                    readOnlyViews[value].Visible = m_ViewsVisible;
                    Control cIncoming = readOnlyViews[value] as Control;
                    cIncoming.Focus();

                    if( iCurrentView != -1 ) readOnlyViews[iCurrentView].Visible = false;
                    // The index is then stored under the current seed's Guid from Seeds.Instance,
                    // not under the balias passed to SeedChanged.
                    iCurrentView = value;
                    //Save current value in dictionary for next time we switch back
                    SeedViewStatus[Seeds.Instance.CurSeed.Guid] = iCurrentView;

                } else {
                    if (iCurrentView != -1)
                        if (readOnlyViews.Count > iCurrentView) readOnlyViews[iCurrentView].Visible = false;
                    iCurrentView = -1;
                }
            }
        }

        private void LoadViewsStatus()
        {
            // A missing file leaves the dictionary unchanged; an existing file replaces its
            // contents.
            string sFile = Folders.Profile + @"\" + xmlViewsStatus;
            if (!System.IO.File.Exists(sFile)) return;
            SeedViewStatus.Clear();
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops XmlDocument from fetching external DTDs or entities while
            // loading.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(sFile);
                XmlNodeList sets = xmlDoc.GetElementsByTagName("Seed");
                try
                {
                    //Iterate through each seed entry
                    for (int j = 0; j < sets.Count; j++)
                    {
                        // Each Seed element holds the Guid as the text of its first child and the
                        // view index in its first attribute, the layout SaveViewsStatus writes.
                        Guid seed = new Guid(sets[j].ChildNodes[0].Value);
                        Int32 view = Int32.Parse(sets[j].Attributes[0].Value);
                        // Add throws on a duplicate Guid, and Guid or Int32 parsing throws on bad
                        // text; the inner catch logs the error and ends the loop, so entries read
                        // before it are kept.
                        SeedViewStatus.Add(seed,view);
                    }
                }
                catch (Exception xmlError)
                {
                    PR(xmlError.ToString());
                }
            }
            catch (Exception xmlError)
            {
                PR(xmlError.ToString());
            }
        }

        public void SaveViewsStatus()
        {
            string sFile = Folders.Profile + @"\" + xmlViewsStatus;
            // Creating the writer is outside the try, so a failure to open the file reaches the
            // caller; errors while writing are only logged.
            using (XmlTextWriter writer = new XmlTextWriter(sFile, null))
            {
                try
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                    writer.Namespaces = false;
                    writer.WriteStartDocument();

                    writer.WriteStartElement("ViewStatus");

                    foreach (KeyValuePair<Guid, Int32> kvp in SeedViewStatus)
                    {
                        writer.WriteStartElement(  "Seed");
                        writer.WriteStartAttribute("View");
                        writer.WriteValue(kvp.Value);
                        writer.WriteEndAttribute();
                        // Each entry comes out as <Seed View="2">guid</Seed> inside the ViewStatus
                        // root element.
                        writer.WriteString(kvp.Key.ToString());
                        writer.WriteEndElement();
                    }

                    // End root, flush and close
                    writer.WriteEndElement();
                    writer.Flush();

                }
                catch (Exception e)
                {
                    PR("SaveViewsStatus:" + e.ToString());
                }
            }
        }
        /// <summary>
        /// Given a container and toolstrip, control views.
        /// </summary>
        public ViewManager(MainForm Parent, ToolStripContainer ToolStripContainer, ToolStrip ToolStrip)
        {
            PR("View manager started");
            mParent = Parent;
            tscToolStripContainer = ToolStripContainer;
            tsToolStrip = ToolStrip;
            // Saved indexes are read once here; later SeedChanged calls look them up in memory.
            LoadViewsStatus();
        }

        private void Handler_LanguagedChanged(Zalvazo.CustomArgs.NoArgs e)
        {
            if( iCurrentView >= 0 )
                if (readOnlyViews != null)
                    readOnlyViews[iCurrentView].Invalidate();
            // Reloads the same views with mutating set, so the selected index survives the rebuild
            // in the new language.
            SeedChanged(m_showingBalias, true, m_showingAlias);
        }

        /// <summary>
        /// Links up all the appropriate views to incoming events.
        /// </summary>
        public void InitEvents(ProfileEventsClass events)
        {
            events.NewProfileData.Register(new Handler<Zalvazo.CustomArgs.NewProfileDataArgs>(ControlDataChanged));
            events.ProfileButtonActivatedChanged.Register(new Handler<Zalvazo.CustomArgs.ProfileButtonActivatedChanged>(ProfileButtonStateTracker));
            events.Command_ViewPressedFirstHandler(new Handler<Zalvazo.CustomArgs.NoArgs>(ShowNextView));
            events.SetViewByIdFirstHandler(new Handler<Zalvazo.CustomArgs.SetViewByIdArgs>(SetViewById));
            events.LanguageChanged.Register(new Handler<Zalvazo.CustomArgs.NoArgs>(Handler_LanguagedChanged));
        }

        /// <summary>
        /// Track state from profile button.
        /// </summary>
        /// <param name="args">Button state.</param>
        private void ProfileButtonStateTracker(Zalvazo.CustomArgs.ProfileButtonActivatedChanged args)
        {
            m_profileButtonState = args.Activated;
        }

        private void SetViewById(Zalvazo.CustomArgs.SetViewByIdArgs args)
        {
            IProfileView V;
            for( int step = 0; step < readOnlyViews.Count; step++ ) {
                V = readOnlyViews[step];
                if (V == null) continue;
                // string.Compare returns 0 on equality; the first match wins, null entries are
                // skipped, and an unknown Id leaves the selection unchanged.
                if (string.Compare(V.Id, args.Id) == 0)
                {
                    CurrentViewIndex = step;
                    return;
                }
            }
        }

        /// <summary>
        /// Init views.
        /// </summary>
        /// <param name="Controller">The controller data for the required controller.</param>
        /// <param name="Profile">The whole application data object.</param>
        public void InitData(Controller Controller, Profile Profile)
        {
            cController = Controller;
            pProfile = Profile;
        }

        private void ControlDataChanged(Zalvazo.CustomArgs.NewProfileDataArgs args)
        {
            cController = args.Controller;
            pProfile = args.Profile;
        }


        public void SeedChanged(Guid balias, bool mutating, Guid alias)
        {
            // Returns without changes until both controller and profile have been supplied.
            if (cController == null || pProfile == null) return;
            // newPage is the inverse of mutating, so the restore test below comes down to mutating
            // alone.
            bool newPage = !mutating;
            int oldCurrentView = iCurrentView;
            bool RemoveRequired = false;

            // See if we need a control on the current view
            Control currentView = null;
            // The selected view's control is kept so it can stay in the panel while the new views
            // load.
            if (readOnlyViews != null && readOnlyViews.Count > 0)
                if (readOnlyViews.Count > iCurrentView && iCurrentView >= 0)
                    currentView = readOnlyViews[iCurrentView] as Control;

            if (readOnlyViews != null && readOnlyViews.Count > 0)
            {
                RemoveRequired = true;
                foreach (IProfileView V in readOnlyViews)
                {
                    V.Close();
                }
                if (readOnlyViews.Count > 1) {
                    // Remove buttons next to split button
                    if ( readOnlyViews.Count <= 1 ) {
                        foreach(IProfileView V in readOnlyViews)
                            tsToolStrip.Items.RemoveAt(InsertButtonIndex);
                    } else {
                        // With several old views the split button is hidden until ViewDropDown
                        // shows it again.
                        tsToolStrip.Items[DropDownButtonIndex].Visible = false;
                    }
                }
                readOnlyViews = null;
                // Resetting the index to -1 means the later CurrentViewIndex assignment cannot be
                // skipped as unchanged.
                iCurrentView = -1;
            }

            // Presumably overkill, but it may have more than one child on its own
            for (int loop = 0; loop < tscToolStripContainer.ContentPanel.Controls.Count; loop++ )
            {
                // The kept view is skipped. After each removal, loop becomes -1 and then 0 after
                // the increment, so the scan restarts from the first control until only that view,
                // or nothing, remains.
                if (currentView != null)
                    if (tscToolStripContainer.ContentPanel.Controls[loop].Equals(currentView)) continue;

                tscToolStripContainer.ContentPanel.Controls.RemoveAt(loop);
                loop = -1;
            }

            // The DLL name is built from balias; if that file is missing, Default.dll in the
            // controllers folder is tried, and with neither present the method returns without
            // views or broadcasts.
            string cPath = Zalvazo.File.Filenames.MakeDeviceDLLFilename(balias);
            if (!System.IO.File.Exists(cPath))
            {
                // See if there's a default
                cPath = Folders.Controllers + "Default.dll";
                if (!System.IO.File.Exists(cPath)) return;
            }
            // alias is passed as the skin ID; a null result retries with the "Default" device DLL
            // name, and the method returns if that also yields nothing.
            readOnlyViews = initDeviceView(cPath, alias.ToString());
            if (readOnlyViews == null)
            {
                cPath = Zalvazo.File.Filenames.MakeDeviceDLLFilename("Default");
                if (!System.IO.File.Exists(cPath)) return;
                readOnlyViews = initDeviceView(cPath, alias.ToString());
                if (readOnlyViews == null) return;
            }
            PR("SeedChanged: Controller DLL has given us: " + readOnlyViews.Count + " views");
            int i;
            for (i = 0; i < readOnlyViews.Count; i++)
            {
                // Each view is added hidden, given the data and sized to the panel; only the
                // CurrentViewIndex assignment below makes one visible.
                readOnlyViews[i].Visible = false;
                readOnlyViews[i].InitData(pProfile, cController);
                readOnlyViews[i].Size = tscToolStripContainer.ContentPanel.Size;
                tscToolStripContainer.ContentPanel.Controls.Add(readOnlyViews[i] as Control);
            }

            // A single view gets no selector; more views than MaximumToolStripViewButtons go into
            // the split button's dropdown.
            if (readOnlyViews.Count > 1) {
                // If more than one view, need to display buttons or dropdown
                if( readOnlyViews.Count <= MaximumToolStripViewButtons ) InsertViewButtons();
                else ViewDropDown();
            }

            int loadViewIndex;
            // When mutating, the old index is requested again: 2 with three new views reselects
            // view 2, but with two new views the setter's out-of-range branch leaves nothing
            // selected. Otherwise the seed's saved index is used when in range, else 0.
            if (!newPage && mutating) CurrentViewIndex = oldCurrentView;
            else if (readOnlyViews.Count > 0)
            {
                if (SeedViewStatus.ContainsKey(Seeds.Instance.CurSeed.Guid)) 
                {
                    loadViewIndex = SeedViewStatus[Seeds.Instance.CurSeed.Guid];
                    if (loadViewIndex < readOnlyViews.Count && loadViewIndex >= 0)
                        CurrentViewIndex = loadViewIndex;
                    else
                        CurrentViewIndex = 0;
                }
                else
                    CurrentViewIndex = 0;
            }

            // The kept old view was the only control left before the new views were added, so it
            // is at index 0; it is hidden and removed only after the new selection is visible.
            if( RemoveRequired && currentView != null) {
                if (tscToolStripContainer.ContentPanel.Controls.Count > 0) {
                    tscToolStripContainer.ContentPanel.Controls[0].Visible = false;
                    tscToolStripContainer.ContentPanel.Controls.RemoveAt(0);
                }
            }
            // Tell other components we've change view and maybe buttonstate
            EventsInstance.Events.ProfileButtonActivatedChanged.Broadcast(new Zalvazo.CustomArgs.ProfileButtonActivatedChanged(m_profileButtonState));
            // Tells listeners whether a view selector exists, which is the case with more than one
            // view.
            EventsInstance.Events.ViewButtonActivatedChanged.Broadcast(new Zalvazo.CustomArgs.ViewButtonActivatedChanged(readOnlyViews.Count > MaximumToolStripViewButtons));
            // The shown alias and balias are recorded only when loading reached this point.
            m_showingAlias = alias;
            m_showingBalias = balias;
        }

        /// <summary>
        /// Puts the view buttons on the toolbar where per button invokes a certain view.
        /// </summary>
        private void InsertViewButtons() {
            // Buttons are inserted in reverse order at the same position, so they end up in view
            // order from left to right.
            tsToolStrip.Items[DropDownButtonIndex].Visible = false;
            for( int step = readOnlyViews.Count -1; step >= 0; step--) {
                tsToolStrip.Items.Insert(InsertButtonIndex, PrepareButton(step));
            }
        }

        /// <summary>
        /// Puts the views into a dropdown list for when there are too many views.
        /// </summary>
        private void ViewDropDown()
        {
            ToolStripSplitButton tsbDropDownButton = tsToolStrip.Items[DropDownButtonIndex] as ToolStripSplitButton;
            // Each reload builds a fresh dropdown whose item order equals view order, the order
            // CurrentViewIndex depends on.
            ToolStripDropDown tsDropDown = new ToolStripDropDown();
            tsDropDown.Renderer = new ProfileToolStripRenderer();
            for (int step = 0; step < readOnlyViews.Count; step++)
            {
                ToolStripViewButton tsViewButton = PrepareButton(step);
                tsViewButton.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                tsDropDown.Items.Add(tsViewButton);
            }
            tsbDropDownButton.DropDown = tsDropDown;
            tsbDropDownButton.Visible = true;
            tsbDropDownButton.ForeColor = Color.Black;
        }

        /// <summary>
        /// Common view button set-up.
        /// </summary>
        /// <param name="index">Which index to use (both icon and name) from the view object array.</param>
        /// <returns></returns>
        private ToolStripViewButton PrepareButton(int index) {
            ToolStripViewButton btnReturn = new ToolStripViewButton(index);
            btnReturn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            Bitmap bmp = readOnlyViews[index].ViewIcon.ToBitmap();
            // The icon is converted through an HBITMAP with a transparent background colour, and
            // Color.Blue pixels are then drawn as transparent.
            btnReturn.Image = Image.FromHbitmap(bmp.GetHbitmap(Color.Transparent));
            btnReturn.ImageTransparentColor = Color.Blue;
            btnReturn.Text = readOnlyViews[index].ViewName;
            btnReturn.Click += new EventHandler(ViewButtonClicked);
            btnReturn.BackColor = SystemColors.Window;
            return btnReturn;
        }

        /// <summary>
        /// For views over allowed maximum, can move between views by pressing a button.
        /// </summary>
        /// <param name="sender">Sender(not used)</param>
        /// <param name="e">EventArgs(not used)</param>
        private void ViewButtonClicked(object sender, EventArgs e)
        {
            ToolStripViewButton vSender = sender as ToolStripViewButton;
            if (vSender == null) return;
            // The button's stored index goes through the CurrentViewIndex setter, so clicking the
            // active view does nothing.
            CurrentViewIndex = vSender.ViewIndex;
        }

        /// <summary>
        /// Given the device view load up the (perhaps multiple) pages and return the array.
        /// </summary>
        /// <param name="dll">The DLL containing the device view.</param>
        /// <returns>The device view.</returns>
        ReadOnlyCollection<IProfileView> initDeviceView(string dll, string skinID)
        {
            ReadOnlyCollection<IProfileView> rViews = null;
            IProfileDevice iExportDLL = GeneralHelpers.GrabInterface(dll, "IProfileDevice") as IProfileDevice;

            // When the DLL gives no IProfileDevice, the result stays null, which SeedChanged
            // treats as a failed load.
            if (iExportDLL != null) rViews = iExportDLL.Views(skinID);
            return rViews;
        }

        /// <summary>
        /// Given a notification of this action, move onto the next view.
        /// </summary>
        /// <param name="args">Any arguments sent with the notification (not interested).</param>
        public void ShowNextView(Zalvazo.CustomArgs.NoArgs args)
        {
            int incoming = CurrentViewIndex;
            int total = readOnlyViews.Count;
            incoming++;
            // Wraps to 0 after the last view, and -1 (no selection) also moves to 0; with three
            // views, index 2 goes to 0.
            if (incoming >= total) incoming = 0;
            CurrentViewIndex = incoming;
        }

        private void PR(string msg)
        {
            // Every message gets a ViewManager prefix in the debug output.
            Debug.Print("ViewManager: " + msg);
        }
    }

}

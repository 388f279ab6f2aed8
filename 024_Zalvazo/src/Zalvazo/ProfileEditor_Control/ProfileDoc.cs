using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Diagnostics;
using BraveRia;
using BraveRia.Schema;
using BraveRia.Schema.SD;
using SaiDoc;
using Zalvazo.MessageBox;
using Zalvazo.DeviceSeeds;
using Zalvazo.File;
using SaiInplaceEdit;
using Zalvazo.ViewData;
using Pr0fileEditorForms;
using SaiPrint;

namespace Zalvazo.ProfileEditor_Control
{
	/// <summary>
	/// Physical container for the SD Profile Doc, the CommandList Node, and the Controller Node.
	/// </summary>
	[System.CLSCompliant(false)]
	public class ProfileDoc : IDocFileOpsParams, IFileDialogSettings
	{
        private SDFile          m_profile;
		private Controller		m_curController;
		private Doc				m_doc;
		private String			m_lastFolder;

        // command line processing
        private String m_commandLineProfile = String.Empty;
        #region properties
        public Profile CurrentProfile
		{
			get
			{
				return m_profile.Root as Profile;
			}
		}

		public Controller CurrentController
		{
			get
			{
				return m_curController;
			}
		}

		public ShiftList ShiftList
		{
			get
			{
				return m_curController.FindChildRecursive(ShiftList.StaticTag) as ShiftList;
			}
		}

		public CommandList CommandList
		{
			get
			{
				return m_curController.FindChildRecursive(CommandList.StaticTag) as CommandList;
			}
		}

		public String CommandLineProfile
		{
			get { return m_commandLineProfile; }
		}

		#endregion properties

		#region accessors


		public bool IsProfileLoaded
		{
			get
			{
				// A document with no title that is still clean counts as not loaded, as with the
				// empty profile at startup.
				if (!m_doc.HasTitle && !m_doc.IsDirty)
					return (false);
				return (true);
			}
		}

		public void SetDirty()
		{
			m_doc.Dirty();
		}

		public bool IsDirty
		{
			get
			{
				return m_doc.IsDirty;
			}
		}
		#endregion

		/// <summary>
		/// Create a Physical Document
		/// </summary>
		public ProfileDoc()
		{
			m_profile = new SDFile();
			m_doc = new Doc(m_profile);

			//Give Defaut Initial Directory Use For Say Browse Dialogs, etc.  Designer Makes Our Directory if Needed.
			m_lastFolder = Folders.Profile;
            // Created up front so the dialogs always open in an existing folder. Nothing happens
            // if the folder is already there.
            Directory.CreateDirectory(m_lastFolder);
		}



		public void DataChangeHandler(Zalvazo.CustomArgs.ControlDataChangeArgs args)
		{
			object		data = args.Data;	// one of: NodeControl, Shift, Value, etc.
			bool		bDirty;

			// Any data change makes us dirty except for loading...
			// For some reason UpSaveFlag false,and m_profile null is a load...
			bDirty = true;
			if (m_profile != null)
			{
				Base	nodeB = data as Base;

				if (nodeB != null)
				{
					bDirty = nodeB.UpSaveFlag(true);
				}
			}

			if (bDirty)
				m_doc.Dirty();

			// Fallbacks are recomputed on every change, even when the document stays clean.
			SDDataManipulation.UpdateFallbacks(ShiftList);
		}

		public void ShiftStateAddedHandler(Zalvazo.CustomArgs.ShiftStateAddedArgs args)
		{
			this.UpdateTemplateIndexes(true);
		}

		public void ShiftStateDeletedHandler(Zalvazo.CustomArgs.ShiftStateDeletedArgs args)
		{
			SDDataManipulation.UpdateFallbacks(ShiftList);
		}

		/// <summary>
		/// The Seeds class informs us currently active Seed has changed.
		/// </summary>
		/// <param name="args"></param>
		public void CurrentSeedChanged(Zalvazo.CustomArgs.SeedChangedArgs args)
		{
			Seed seed = args.Seed;

			//Note: This launches a reset of the control's set to Shift 1 (in Profile Editor).
			//So if there is already an Inplace Edit that is open, then you will loose your edits.  Therefore
			//close the Inplace Edit Manager when this happens :)
			InplaceEditManager.Instance.Close(true);

			// Nothing is done until a profile root exists. OnNewDoc creates one if needed before
			// calling here.
			if (this.m_profile.Root != null)                                    // won't find shift list until you have a profile
			{															// notice that you can init profiledoc before file load, but you can not at app start even init
				if (null == seed)											// If you have a current seed,
				{                                                           //		 then you should always be able to get a shift list
                    System.Diagnostics.Debug.WriteLine("No selected seed in profile when CurSeedChanged");
                  }
                  else
                  {

			        Profile profile = AssertCast(m_profile.Root);


			        // The order matters. The controller must exist before nodes are added, indexes
			        // need the shift controls, fallbacks need the shift list, and axis bands read
			        // shift.Controls, which the indexing fills. Listeners are told last.
			        m_curController = (Controller)seed.AddTo(profile);
			        AddMissingNodes(profile, m_curController, seed);
			        this.UpdateTemplateIndexes(false);
			        SDDataManipulation.UpdateFallbacks(ShiftList);
					AddMissingAxisBands(m_curController);
					Zalvazo.ProfileEvents.EventsInstance.Events.NewProfileData.Broadcast(new Zalvazo.CustomArgs.NewProfileDataArgs(this.CurrentProfile, this.CurrentController));
			    }
			}
		}

		/// <summary>
		/// Indexing and updating the Template and Index data for all NodeControls
		/// </summary>
		/// <param name="ShiftAdded"></param>
		private void UpdateTemplateIndexes(bool ShiftAdded)
		{
			ControlList		ControlList = CurrentController.FindChildRecursive(ControlList.StaticTag) as ControlList;

            ShiftList shiftList = ShiftList;
            if (null == ControlList)
            {
                PR("No control list for this device");
                return;
            }

            
			// For Initial Loading, the indexes are already done in the file
			if (ControlList.Controls.Count > 0 && !ShiftAdded)
			{
				PR("UpdateTemplateIndexes: Indexing has already been done");
				return;
			}

			NodeControl		pNewNodeControl, pNewProfileNodeControl;
			Shift			pShift;
			Int32			NextIndex = 0;
			Int32			NextProfileIndex = 0;

            // On Adding A Shift, Clear Shift Control Lists, Otherwise, The New Shift, Indexes Added After
            //	previous shift would have indexes all screwed up.
            if (ShiftAdded)
            {
                foreach (Base shiftBase in shiftList)
                {
                    pShift = shiftBase as Shift;
                    if (pShift != null)
                        pShift.Controls.Clear();
                }
            }



            // Every shift gets the same indexes for a control. The loop over shifts starts each
            // time from NextProfileIndex, so NextIndex from the last shift becomes the start for
            // the next profile control.
            for (Int32 ProfileIndex = 0; ProfileIndex < ControlList.NChildren; ProfileIndex++)
			{
                // validity check
				pNewProfileNodeControl = ControlList.GetChild(ProfileIndex) as NodeControl;
				//Continue if this control is not valid (such as with 94003182 for the YOKE)
                if (null == pNewProfileNodeControl)
				    continue;

                foreach (Base shiftBase in shiftList)
                {
                    pShift = shiftBase as Shift;
                    if (pShift != null)
                    {
                        pNewNodeControl = pShift.GetChildControl(ProfileIndex);
                        NextIndex = AssignIndexesAndTemplates(ControlList, pShift, pNewProfileNodeControl, pNewNodeControl, NextProfileIndex);
                    }
                }
                NextProfileIndex = NextIndex;
			}
		}

		/// <summary>
		/// Walks one template subtree depth-first and returns the next free index. Example: a
		/// template with two child controls starting at Index 5 gives indexes 5, 6 and 7 and
		/// returns 8. A null Control skips the whole subtree and leaves Index unchanged.
		/// </summary>
		private Int32 AssignIndexesAndTemplates(ControlList ControlList, Shift Shift, NodeControl Template, NodeControl Control, Int32 Index)
		{
			if (Control != null)
			{
				// Propagate Template To All Control Nodes
				Control.Template = Template;

				// This Fixes The Problem On Shift Add With Previous Shift's Indexes Changing.
				Shift.Controls.Insert(Index, Control);

				// Only Add The Template Node Once Since Control Nodes Are Persisted Now Too.
				// Since This Indexes The Template, We Only Want This to Happen Once.
				if (!ControlList.Controls.Contains(Template))
				{
					PR(String.Format("NodeControl - {0}) 0x{1:x} : {2} - {3}",
											Index, Template.Hid, Template.Name, Template.ToString()));
					// Index Into Fetch/Store/InplaceEdit Arrays
					Template.Index = Index;
					ControlList.Controls.Insert(Index, Template);
				}

				Index++;
				if (Template.HasChildren)
				{
					for (Int32 ProfileIndex = 0; ProfileIndex < Template.NChildren; ProfileIndex++)
					{
						NodeControl		pProfileControl = Template.GetChild(ProfileIndex) as NodeControl;
						NodeControl		pControl = Control.GetChild(ProfileIndex) as NodeControl;

						if (pProfileControl != null)
							Index = AssignIndexesAndTemplates(ControlList, Shift, pProfileControl, pControl, Index);
					}
				}
			}

			return (Index);
		}
		/// <summary>
		/// Get The Controlled Document Running
		/// </summary>
		/// <returns></returns>
		internal void OnLoadForm(Object sender, EventArgs e)
		{

            //look for file command line options
            string commandLineProfile = null;
            // Index 0 is the executable. Only the first argument that names an existing file is
            // used; it may be given plainly or with an "-f" prefix in any case. Arguments that do
            // not name an existing file are skipped.
            for (int i = 1; i < Environment.GetCommandLineArgs().Length; ++i)
            {
                string commandLine = Environment.GetCommandLineArgs()[i];
                if (string.IsNullOrEmpty(commandLineProfile))
                {
                    if ( commandLine.StartsWith("-f", StringComparison.OrdinalIgnoreCase))
                    {
                        commandLineProfile = commandLine.Remove(0, 2);
                    }
                    else
                        commandLineProfile = commandLine;

                    // Just make sure that a file exists there.
                    if (commandLineProfile != null && !System.IO.File.Exists(commandLineProfile) )
                        commandLineProfile = null;
                }
            }

            // if a command line is given, open the file
            if (!String.IsNullOrEmpty(commandLineProfile) && System.IO.File.Exists(commandLineProfile))
            {
                m_commandLineProfile = commandLineProfile;
                // Open or New must run before OnNewDoc, because OnNewDoc reads m_profile.Root.
                m_doc.File.Open(commandLineProfile);
            }
            else 
			     m_doc.File.New();
			OnNewDoc();
		}

		/// <summary>
		/// Print the profile
		/// </summary>
		public void Print(Control parent)
		{
			Pr0filePrinter  printer = new Pr0filePrinter();

			printer.Artist.PageNumberString = Localize.PrintPageNumberString;
			printer.Artist.MouseString = Localize.PrintMouseString;
			printer.Artist.MouseXString = Localize.PrintMouseXString;
			printer.Artist.MouseYString = Localize.PrintMouseYString;
			printer.Artist.DocumentName = Localize.PrintDocumentName;

			if (printer.SetProfileData(m_profile.Root, m_curController.Guid))
			{
				printer.Print(parent);
			}
		}
		public void PrintPreview(Control parent)
		{
			Pr0filePrinter  printer = new Pr0filePrinter();

			printer.Artist.PageNumberString = Localize.PrintPageNumberString;
			printer.Artist.MouseString = Localize.PrintMouseString;
			printer.Artist.MouseXString = Localize.PrintMouseXString;
			printer.Artist.MouseYString = Localize.PrintMouseYString;
			printer.Artist.DocumentName = Localize.PrintDocumentName;

			if (printer.SetProfileData(m_profile.Root, m_curController.Guid))
			{
				printer.PrintPreview(parent);
			}
 
		}



		#region IDocFileOpsParams

		public IDoc Doc
		{
			get
			{
				return m_doc;
			}
		}

		public IFileDialogSettings FileDialogSettings
		{
			get
			{
				return this as IFileDialogSettings;
			}
		}
		private static string Untitled
		{ 
			get { return Localize.Untitled; }
		}
		private static String AppName
		{
			get { return Localize.ProfileEditor; }
		}

		/// <summary>
		/// Client Notification of Failed File Open.  Return True To Service With A HomeScreen Otherwise False
		/// </summary>
		/// <returns></returns>
		public bool FileOpenFailed()
		{
			//Show The User The Failure
			RtlAwareMessageBox.MessageBoxOK(Localize.FileOpenFailed, "");
			// Returning false asks for no home screen after the failure.
			return (false);
		}

		/// <summary>
		/// Client Notification of Failed File SavePass
		/// </summary>
		/// <returns></returns>
		public bool FileSaveFailed()
		{
			//Show The User The Failure
			RtlAwareMessageBox.MessageBoxOK(Localize.FileSaveFailed, "");
			return (false);
		}

		/// <summary>
		/// Client Is About To Close Doc.  Perform The Close Or Throw To Abort.
		/// </summary>
		public void OnClosingDoc()
		{
		}

		/// <summary>
		/// A New Document Is created, Some Client Procedure Service That
		/// </summary>
		public void OnNewDoc()
		{
			// Initialized & Ready For Use
			Profile profile = AssertCast(m_profile.Root);
			// A missing root after New or Open gets an empty profile, so CurrentSeedChanged has a
			// root to work with.
			if (null == profile)
				profile = CreateEmptyProfile();

			this.CurrentSeedChanged(new Zalvazo.CustomArgs.SeedChangedArgs(Seeds.Instance.CurSeed));
		}

		/// <summary>
		/// Rebuilds the assignment list in the order of the control list. Saved nodes matched by
		/// Hid are detached and re-attached in control order, recursing into their children.
		/// Controls with no saved match are cloned in as unsaved nodes. Saved nodes whose Hid is no
		/// longer in the control list stay detached.
		/// </summary>
		private static void EnsureCorrectOrderedCopyOf(Base controllistNode, Base assignmentListNode)
		{
			List<NodeControl>	savedAssignmentNodes = new List<NodeControl>();

			// Populate the list of saved assignments
            foreach (Base b in assignmentListNode)
            {
                NodeControl cc = b as NodeControl;
                if (cc != null)
                    savedAssignmentNodes.Add(cc);
            }

			// All saved nodes are detached first, so re-attaching them in the loop below appends
			// them in control-list order.
			savedAssignmentNodes.ForEach(new Action<NodeControl>(delegate(NodeControl c)
							{
								c.Parent = null;
							}));

			foreach (Base b in controllistNode)
			{
				NodeControl other = b as NodeControl;
				if (other != null)
				{
					// Search for this node in the saved list, and if found, assign it.
		            NodeControl existing = savedAssignmentNodes.Find(delegate(NodeControl c) { return ((BaseHid)c).Hid == ((BaseHid)other).Hid; });
					if (existing == null)
						other.CloneNoSave(assignmentListNode);
					else
					{
						existing.Parent = assignmentListNode;
						existing.Name = null;  // Need to null this out so that the next pass (EnsureControllerMarkedAsSave first pass)
											   // can modify the name based on the updated order
						EnsureCorrectOrderedCopyOf(other, existing);
					}
				}
			}
		}

		/// <summary>
		/// Client Is About To Perform A Save To Document.  Perform The Save Or Throw To Abort.
		/// </summary>
		public void OnSavingDoc(string path)
		{
			// Ensure all the nodes are marked for save first, so that the names updated afterwards
			// get set correctly on save.
            Seeds.Instance.EnsureControllerMarkedAsSave(m_profile.Root);
			Seeds.Instance.EnsureAssignedSeedCommandsAreSavedToCommandList(m_profile.Root);
            Profile profile = m_profile.Root as Profile;
            // The profile takes its name from the file, without extension. An empty path gives an
            // empty name.
            profile.Name = String.IsNullOrEmpty(path) ? "" : Path.GetFileNameWithoutExtension(path);
		}

		/// <summary>
		/// Profile Doc Wants To Save, Prompt User For Save.  Return DialogResult (Yes, No, Cancel)
		/// </summary>
		/// <returns>DialogResult</returns>
		public DialogResult PromptWantSaveDirtyDoc()
		{
			// The prompt shows the file path when there is one, otherwise the untitled name.
			string		title = m_doc.HasTitle ? m_doc.Path : Untitled;
			string		prompt = Localize.DoUWant2SaveChanges2;

			// Fetch String Parameterized Value.
			StringBuilder	builder = new StringBuilder();
			builder.AppendFormat(prompt, title);

			return (RtlAwareMessageBox.ShowMessage(builder.ToString(), AppName, MessageBoxButtons.YesNoCancel));
		}

		#endregion 

		#region Utility

		// ***************************
		// Static Utility Methods
		// ***************************
		private static Profile AssertCast(Base root)
		{
			Profile	profile = root as Profile;

			System.Diagnostics.Debug.Assert(root == null || profile != null);
			return (profile);
		}

		// Create An Empty Profile.
		private Profile CreateEmptyProfile()
		{
			Profile	doc = new Profile(null);

			doc.Name = Untitled;
			// Version 3 is the schema version written to new profiles.
			doc.Version = 3;
			// Save is set so that creating the profile does not mark the document dirty.
			doc.Save = true;										// Don't Dirty Doc...

			m_profile.Root = doc;

			return (doc);
		}

		/// <summary>
		/// Insure We Have Profile List, Controller List And Create A Default Shift.
		/// </summary>
		private static void AddMissingNodes(Profile profile, Controller controller, Seed seed)
		{
			CommandList		commandList = profile.FindChild(CommandList.StaticTag) as CommandList;

			if (null == commandList)
			{
				commandList = BraveRia.Schema.SD.CommandList.CreateNode(profile);
				commandList.Save = false;
			}

			ControlList		controlList = controller.FindChild(ControlList.StaticTag) as ControlList;

			// Error State, File Is Missing A Control List
			if (null == controlList)
			{
				controlList = BraveRia.Schema.SD.ControlList.CreateNode(controller);
				controlList.Save = false;
			}

            // reset the control set with the new seeds (for updated control sets)
            ControlList seedControls = seed.Controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
            // When the seed's control count differs from the profile's, the seed's control set
            // replaces the profile's. The clone goes in before the old list, and the old list is
            // then detached and marked not to save.
            if (null != seedControls && null != controlList)
            {
                if (seedControls.NChildren != controlList.NChildren)
                {
                    // update the profile to clone the control set, using the EnsureSave for doc storage designation
                    ControlList newControlSet =  seedControls.CloneEnsureSave(null) as ControlList;
                    newControlSet.InsertBefore(controlList);
                    controlList.Parent = null;
                    controlList.Save = false;
                    controlList = newControlSet;
                }
            }

			ShiftList	shiftList = controller.FindChild(ShiftList.StaticTag) as ShiftList;

			// Create An Empty Shift 
			if (null == shiftList)
			{
				shiftList = BraveRia.Schema.SD.ShiftList.CreateNode(controller);
				shiftList.Save = false;
			}
			foreach (Base shiftBase in shiftList)
			{
				Shift	shift = shiftBase as Shift;

				if (shift != null)
				{

					SelectionSet		selectionSet = shift.FindChild(SelectionSet.StaticTag) as SelectionSet;

					if (null == selectionSet)
					{

						selectionSet = BraveRia.Schema.SD.SelectionSet.CreateNode(shift);
                        
						selectionSet.Save = false;
					}

					AssignmentList		assignmentList = shift.FindChild(AssignmentList.StaticTag) as AssignmentList;

					if (null == assignmentList)
					{
						assignmentList = BraveRia.Schema.SD.AssignmentList.CreateNode(shift);
						assignmentList.Save = false;
					}

					EnsureCorrectOrderedCopyOf(controlList, assignmentList);
					AddHatBands(controlList, assignmentList);
					AddSensitivityNodes(assignmentList);
				}
			}

			// Ensure Always latest seed's NodeControl's for the not saved Shift
			NotSavedNode				notSavedNode = shiftList.FindChild(NotSavedNode.StaticTag) as NotSavedNode;

			if (null == notSavedNode)
			{
				notSavedNode = new NotSavedNode(shiftList);
			}

			Shift						pShift = notSavedNode.FindChild(Shift.StaticTag) as Shift;

			if (null == pShift)
			{
                // The new shift should have a random GUID so that it does not collide with one read from file.
				pShift = BraveRia.Schema.SD.Shift.CreateNode(notSavedNode);
                // Fallback points to the shift itself, so this shift falls back to no other shift.
                pShift.Guid = Guid.NewGuid();
				pShift.Fallback = pShift.Guid;
				pShift.Save = false;
			}

			SelectionSet		selectionSet2 = pShift.FindChild(SelectionSet.StaticTag) as SelectionSet;

			if (null == selectionSet2)
			{
				selectionSet2 = BraveRia.Schema.SD.SelectionSet.CreateNode(pShift);
				selectionSet2.Save = false;
			}

			AssignmentList			assignmentList2 = pShift.FindChild(AssignmentList.StaticTag) as AssignmentList;

			if (null == assignmentList2)
			{
				assignmentList2 = BraveRia.Schema.SD.AssignmentList.CreateNode(pShift);
			}

			EnsureCorrectOrderedCopyOf(controlList, assignmentList2);
			AddHatBands(controlList, assignmentList2);
			AddSensitivityNodes(assignmentList2);
		}

		/// <summary>
		/// Add NodeControl Node's For MouseX and MouseY Children
		/// </summary>
		/// <param name="assignmentList"></param>
		private static void AddSensitivityNodes(AssignmentList assignmentList)
		{
			MouseX					pMouseX;
			MouseY					pMouseY;

			foreach (Base baseNode in assignmentList)
			{
				ControlAxis axis = baseNode as ControlAxis;
				if (axis == null)
					continue;
				// The MouseX and MouseY settings nodes are created once and marked for save.
				// Existing ones are kept.
				if (axis.RoleType == PersistRole.EnumRoleType.mouseaxisx)
				{
					pMouseX = axis.FindChild(MouseX.StaticTag) as MouseX;
					if (pMouseX == null)
					{
						pMouseX = MouseX.CreateNode(axis);
						pMouseX.Save = true;
					}
				}

				if (axis.RoleType == PersistRole.EnumRoleType.mouseaxisy)
				{
					pMouseY = axis.FindChild(MouseY.StaticTag) as MouseY;
					if (pMouseY == null)
					{
						pMouseY = MouseY.CreateNode(axis);
						pMouseY.Save = true;
					}
				}
			}
		}

		/// <summary>
		/// Insure All Hat's Have Correct Number Of 9 Bands
		/// </summary>
		/// <param name="assignmantList"></param>
		private static void AddHatBands(ControlList controllist, AssignmentList assignmantList)
		{
			foreach (Base baseNode in assignmantList)
			{
				ControlHat NewProfileHat = baseNode as ControlHat;
				if (NewProfileHat != null)
				{
					uint Hid = NewProfileHat.Hid;
					// Bands are added only to hats that also appear in the current control list.
					ControlHat OldProfileHat = ControlProgrammable.FindProgrammableControl(Hid, controllist) as ControlHat;

					if (OldProfileHat != null)
					{
						Bands bands = NewProfileHat.FindChild(Bands.StaticTag) as Bands;

						if (bands == null)
						{
							bands = Bands.CreateNode(NewProfileHat);
							bands.Save = false;
						}

						// Hats are topped up to nine bands. Existing bands are detached into
						// movelist, each new band takes the lowest value from 0 to 8 not yet used,
						// and the sorted list is then re-parented. Example: existing values 0 and
						// 3 give new bands 1, 2, 4, 5, 6, 7 and 8.
						if (bands.NChildren < 9)
						{
							// move all children out of 'bands'.
							List<Band> movelist = new List<Band>();
					        bands.ForEach(new Action<Base>(delegate(Base b) 
                                                           { Band band = b as Band;
                                                             if (b != null)
                                                             movelist.Add(band); }));
							movelist.ForEach(new Action<Band>(delegate(Band b) { b.Parent = null; }));
							// left-over free children are in movelist.


							UInt32 MaxBands = 9;
							// BandIndex starts from the count read before the detach, so exactly 9
							// minus that count bands are created.
							for (UInt32 BandIndex = (UInt32)bands.NChildren; BandIndex < MaxBands; BandIndex++)
							{
								Band	band = Band.CreateNode(null);

								band.Save = false;
								// MaxBands is the default value, and it is kept only if all of 0
								// to 8 are already taken.
								band.Value = MaxBands;

								for (UInt32 value = 0; value < MaxBands; value++)
								{
									Band	match = movelist.Find(delegate(Band b) { return (b.Value == value); });

									if (match == null)
									{
										band.Value = value;
										movelist.Add(band);
										break;
									}
								}
								band.CommandNode = null;
							}
							// Sorting by Value restores band order 0 to 8 before the bands are
							// attached again.
							movelist.Sort(delegate(Band lhs, Band rhs) { return ((int)(lhs.Value - rhs.Value)); });
							movelist.ForEach(delegate(Band b){ b.Parent = bands;});
						}
					}
				}
			}
		}

		/// <summary>
		/// Each axis with the axis role in every shift gets a saved Bands node that holds at least
		/// one band with Value 100.
		/// </summary>
		private static void AddMissingAxisBands(Controller controller)
		{
			ShiftList	shifts = controller.FindChild(ShiftList.StaticTag) as ShiftList;

			if (shifts != null)
			{
				foreach (Base shiftBase in shifts)
				{
					Shift shift = shiftBase as Shift;
					if (shift == null)
					{
						continue;
					}

					foreach (Base controlbase in shift.Controls)
					{
						ControlAxis control = controlbase as ControlAxis;
						if (control == null)
						{
							continue;
						}

						if (control.RoleType == PersistRole.EnumRoleType.axis)
						{
							Bands bands = control.FindChild(Bands.StaticTag) as Bands;
							if (bands == null)
								bands = Bands.CreateNode(control);

							bands.Save = true;

							if (!bands.HasChildren)
							{
								Band band = Band.CreateNode(bands);
								band.Value = 100;
								band.Save = true;
							}
						}
					}
				}
			}
		}
		#endregion Utility

		#region IFileDialogSettings

		/// <summary>
		/// We Inherit Because We Control Final State Of Many FileDialog Properties.  Last Minute Updates
		/// </summary>
		/// <param name="ofd">Open File Dialog</param>
		public void BeforeShowFileOpenDialog(OpenFileDialog ofd)
		{
			//Browse To Last Directory, If We Don't Have One, Go To Current Document Path.
			ofd.InitialDirectory = String.IsNullOrEmpty(m_lastFolder) ? m_doc.Path : m_lastFolder;
			ofd.Filter = ExtensionFilters;
		}

		/// <summary>
		/// Caller Is Simply Informing Us In Case We ARE Functioning In This Capacity
		/// </summary>
		/// <param name="ofd">Open File Dialog Used By Client For Last Folder</param>
		public void AfterShowFileOpenDialog(OpenFileDialog ofd)
		{
			// The next open or save dialog starts in the folder last chosen.
			m_lastFolder = Path.GetDirectoryName(ofd.FileName);
		}

		public void BeforeShowFileSaveDialog(SaveFileDialog sfd)
		{
			bool	noSavedFile = !m_doc.HasTitle;

			sfd.FileName = noSavedFile ? Untitled : m_doc.Path;
			sfd.InitialDirectory = String.IsNullOrEmpty(m_lastFolder) ? m_doc.Path : m_lastFolder;
			
			sfd.DefaultExt = ".pr0";
			sfd.Filter = ExtensionFilters;

			// Is File Registered With Another Extension
			if (!noSavedFile)
			{
				string extension = Path.GetExtension(m_doc.Path);

				// A saved file with a different extension selects the second filter, All Files, so
				// the dialog keeps that extension.
				if (extension != sfd.DefaultExt)
				{
					// Make The Filter Index To Get To All Files
					sfd.FilterIndex = 2;
				}
			}
		}

		public void AfterShowFileSaveDialog(SaveFileDialog sfd)
		{
			m_lastFolder = Path.GetDirectoryName(sfd.FileName);
		}

		private static String ExtensionFilters
		{
			get
			{
                StringBuilder	str = new StringBuilder();
				string			s1 = Localize.Profiles;
				string			s2 = Localize.AllFiles;

				// Filter order matters: index 1 is profiles (*.pr0) and index 2 is all files,
				// which the save dialog uses. Empty localized labels fall back to English.
				str.AppendFormat("{0}|*.pr0|{1}|*.*",
								 String.IsNullOrEmpty(s1) ? "Profiles" : s1,
								 String.IsNullOrEmpty(s2) ? "All Files" : s2);

			   return (str.ToString());
			}
		}

		#endregion

		// ***************************
		// Helpful Methods
		// ***************************
		private void PR(String msg)		{	Debug.Print("ProfileDoc: " + msg);	}
	}
}

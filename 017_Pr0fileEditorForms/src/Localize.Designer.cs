namespace Pr0fileEditorForms {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Localize {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        public Localize() {
        }

        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pr0fileEditorForms.Localize", typeof(Localize).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen mithilfe dieser stark typisierten Ressourcenklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap AdvCmd {
            get {
                object obj = ResourceManager.GetObject("AdvCmd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        public static string Axes {
            get {
                return ResourceManager.GetString("Axes", resourceCulture);
            }
        }
        
        public static string Bands {
            get {
                return ResourceManager.GetString("Bands", resourceCulture);
            }
        }
        
        public static string Button {
            get {
                return ResourceManager.GetString("Button", resourceCulture);
            }
        }
        
        public static string ButtonComboButtonsClash {
            get {
                return ResourceManager.GetString("ButtonComboButtonsClash", resourceCulture);
            }
        }
        
        public static string ButtonComboButtonsGood {
            get {
                return ResourceManager.GetString("ButtonComboButtonsGood", resourceCulture);
            }
        }
        
        public static string ButtonComboChangeButtons {
            get {
                return ResourceManager.GetString("ButtonComboChangeButtons", resourceCulture);
            }
        }
        
        public static string ButtonComboChangeTitle {
            get {
                return ResourceManager.GetString("ButtonComboChangeTitle", resourceCulture);
            }
        }
        
        public static string ButtonComboChooseButtons {
            get {
                return ResourceManager.GetString("ButtonComboChooseButtons", resourceCulture);
            }
        }
        
        public static string ButtonComboChooseTitle {
            get {
                return ResourceManager.GetString("ButtonComboChooseTitle", resourceCulture);
            }
        }
        
        public static string ButtonComboChooseUniqueButtons {
            get {
                return ResourceManager.GetString("ButtonComboChooseUniqueButtons", resourceCulture);
            }
        }
        
        public static string ButtonComboClick2SelectButtons {
            get {
                return ResourceManager.GetString("ButtonComboClick2SelectButtons", resourceCulture);
            }
        }
        
        public static string Buttons {
            get {
                return ResourceManager.GetString("Buttons", resourceCulture);
            }
        }
        
        public static string Buttons4 {
            get {
                return ResourceManager.GetString("Buttons4", resourceCulture);
            }
        }
        
        public static string Buttons8 {
            get {
                return ResourceManager.GetString("Buttons8", resourceCulture);
            }
        }
        
        public static string ClickInTheBoxBellow {
            get {
                return ResourceManager.GetString("ClickInTheBoxBellow", resourceCulture);
            }
        }
        
        public static string CommandNewAdvanced {
            get {
                return ResourceManager.GetString("CommandNewAdvanced", resourceCulture);
            }
        }
        
        public static string CommandNewKeyPresses {
            get {
                return ResourceManager.GetString("CommandNewKeyPresses", resourceCulture);
            }
        }
        
        public static string CommandNewMacro {
            get {
                return ResourceManager.GetString("CommandNewMacro", resourceCulture);
            }
        }
        
        public static string CommandSupress {
            get {
                return ResourceManager.GetString("CommandSupress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap CycleCmd {
            get {
                object obj = ResourceManager.GetObject("CycleCmd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Delete {
            get {
                object obj = ResourceManager.GetObject("DeleteBmp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string DeleteUnusedCommands {
            get {
                return ResourceManager.GetString("DeleteUnusedCommands", resourceCulture);
            }
        }
        
        public static string DirectionalAxis {
            get {
                return ResourceManager.GetString("DirectionalAxis", resourceCulture);
            }
        }
        
        public static string DoUWant2SaveChanges2 {
            get {
                return ResourceManager.GetString("DoUWant2SaveChanges2", resourceCulture);
            }
        }
        
        public static string EditBands {
            get {
                return ResourceManager.GetString("EditBands", resourceCulture);
            }
        }
        
        public static string Fallback {
            get {
                return ResourceManager.GetString("Fallback", resourceCulture);
            }
        }
        
        public static string FileOpenFailed {
            get {
                return ResourceManager.GetString("FileOpenFailed", resourceCulture);
            }
        }
        
        public static string FileSaveFailed {
            get {
                return ResourceManager.GetString("FileSaveFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap KeyCmd {
            get {
                object obj = ResourceManager.GetObject("KeyCmd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Latched {
            get {
                return ResourceManager.GetString("Latched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MacroCmd {
            get {
                object obj = ResourceManager.GetObject("MacroCmd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        public static string Mouse {
            get {
                return ResourceManager.GetString("Mouse", resourceCulture);
            }
        }
        
        public static string MouseAxisViolationDeletingShiftstate {
            get {
                return ResourceManager.GetString("MouseAxisViolationDeletingShiftstate", resourceCulture);
            }
        }
        
        public static string MouseX {
            get {
                return ResourceManager.GetString("MouseX", resourceCulture);
            }
        }
        
        public static string MouseY {
            get {
                return ResourceManager.GetString("MouseY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap NoEntry {
            get {
                object obj = ResourceManager.GetObject("NoEntry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NoFallback {
            get {
                return ResourceManager.GetString("NoFallback", resourceCulture);
            }
        }
        
        public static string Pov {
            get {
                return ResourceManager.GetString("Pov", resourceCulture);
            }
        }
        
        public static string PrintDocumentName {
            get {
                return ResourceManager.GetString("PrintDocumentName", resourceCulture);
            }
        }
        
        public static string PrintMouseString {
            get {
                return ResourceManager.GetString("PrintMouseString", resourceCulture);
            }
        }
        
        public static string PrintMouseXString {
            get {
                return ResourceManager.GetString("PrintMouseXString", resourceCulture);
            }
        }
        
        public static string PrintMouseYString {
            get {
                return ResourceManager.GetString("PrintMouseYString", resourceCulture);
            }
        }
        
        public static string PrintPageNumberString {
            get {
                return ResourceManager.GetString("PrintPageNumberString", resourceCulture);
            }
        }
        
        public static string ProfileEditor {
            get {
                return ResourceManager.GetString("ProfileEditor", resourceCulture);
            }
        }
        
        public static string Profiles {
            get {
                return ResourceManager.GetString("Profiles", resourceCulture);
            }
        }
        
        public static string ReportAs {
            get {
                return ResourceManager.GetString("ReportAs", resourceCulture);
            }
        }
        
        public static string Sensitivity {
            get {
                return ResourceManager.GetString("Sensitivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ShiftBtn {
            get {
                object obj = ResourceManager.GetObject("ShiftBtn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ShiftsateClick2AddCommand {
            get {
                return ResourceManager.GetString("ShiftsateClick2AddCommand", resourceCulture);
            }
        }
        
        public static string ShiftstateClick2name {
            get {
                return ResourceManager.GetString("ShiftstateClick2name", resourceCulture);
            }
        }
        
        public static string ShiftstateClick2SelectFallback {
            get {
                return ResourceManager.GetString("ShiftstateClick2SelectFallback", resourceCulture);
            }
        }
        
        public static string ShiftstateCreate {
            get {
                return ResourceManager.GetString("ShiftstateCreate", resourceCulture);
            }
        }
        
        public static string ShiftstateUnnamed {
            get {
                return ResourceManager.GetString("ShiftstateUnnamed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap TemporalCmd {
            get {
                object obj = ResourceManager.GetObject("TemporalCmd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Unprogrammed {
            get {
                return ResourceManager.GetString("Unprogrammed", resourceCulture);
            }
        }
        
        public static string Untitled {
            get {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string Way4 {
            get {
                return ResourceManager.GetString("Way4", resourceCulture);
            }
        }
        
        public static string Way8 {
            get {
                return ResourceManager.GetString("Way8", resourceCulture);
            }
        }

        public static string TestTitle
        {
            get
            {
                return ResourceManager.GetString("TestTitle", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string TestHighlight
        {
            get
            {
                return ResourceManager.GetString("TestHighlight", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string TestRTF {
            get {
                return ResourceManager.GetString("TestRTF", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }

        public static string OK
        {
            get
            {
                return ResourceManager.GetString("OK", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Cancel
        {
            get
            {
                return ResourceManager.GetString("Cancel", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseRecord
        {
            get
            {
                return ResourceManager.GetString("MouseRecord", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string BmpView
        {
            get
            {
                return ResourceManager.GetString("BmpView", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string GridView
        {
            get
            {
                return ResourceManager.GetString("GridView", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string GridPlusView
        {
            get
            {
                return ResourceManager.GetString("GridPlusView", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string StartupPageCheckBox
        {
            get
            {
                return ResourceManager.GetString("StartupPageCheckBox", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string StartupPageTitle
        {
            get
            {
                return ResourceManager.GetString("StartupPageTitle", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string StartupPageTips
        {
            get
            {
                return ResourceManager.GetString("StartupPageTips", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string About
        {
            get
            {
                return ResourceManager.GetString("About", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_About
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_About", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Pr0file
        {
            get
            {
                return ResourceManager.GetString("Pr0file", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Help
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Help", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Manual
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Manual", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_New
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_New", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Open
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Open", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Print
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Print", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Save
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Save", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_SaveAs
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_SaveAs", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_ShowTips
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_ShowTips", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_TestProfile
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_TestProfile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ToolStrip_Views
        {
            get
            {
                return ResourceManager.GetString("ToolStrip_Views", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Copyright
        {
            get
            {
                return ResourceManager.GetString("Copyright", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string PickAHotKey
        {
            get
            {
                return ResourceManager.GetString("PickAHotKey", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string AskDeleteShift_AreYouSure
        {
            get
            {
                return ResourceManager.GetString("AskDeleteShift_AreYouSure", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string AskDeleteShift_DoYouWantTo
        {
            get
            {
                return ResourceManager.GetString("AskDeleteShift_DoYouWantTo", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string AskDeleteShift_Info
        {
            get
            {
                return ResourceManager.GetString("AskDeleteShift_Info", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ButtonCombo_Title
        {
            get
            {
                return ResourceManager.GetString("ButtonCombo_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ButtonCombo_Info1
        {
            get
            {
                return ResourceManager.GetString("ButtonCombo_Info1", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ButtonCombo_Info2
        {
            get
            {
                return ResourceManager.GetString("ButtonCombo_Info2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ButtonCombo_Info3
        {
            get
            {
                return ResourceManager.GetString("ButtonCombo_Info3", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ButtonCombo_Info4
        {
            get
            {
                return ResourceManager.GetString("ButtonCombo_Info4", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NameShift_Title
        {
            get
            {
                return ResourceManager.GetString("NameShift_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NameShift_Info1
        {
            get
            {
                return ResourceManager.GetString("NameShift_Info1", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NameShift_Info2
        {
            get
            {
                return ResourceManager.GetString("NameShift_Info2", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string UnusedCommands_Title
        {
            get
            {
                return ResourceManager.GetString("UnusedCommands_Title", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string UnusedCommands_Selected
        {
            get
            {
                return ResourceManager.GetString("UnusedCommands_Selected", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string UnusedCommands_All
        {
            get
            {
                return ResourceManager.GetString("UnusedCommands_All", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string No
        {
            get
            {
                return ResourceManager.GetString("No", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Yes
        {
            get
            {
                return ResourceManager.GetString("Yes", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ManualNotFound
        {
            get
            {
                return ResourceManager.GetString("ManualNotFound", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NoSeeds
        {
            get
            {
                return ResourceManager.GetString("NoSeeds", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NoSeeds_Error
        {
            get
            {
                return ResourceManager.GetString("NoSeeds_Error", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseLeftButtonDown
        {
            get
            {
                return ResourceManager.GetString("MouseLeftButtonDown", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseLeftButtonUp
        {
            get
            {
                return ResourceManager.GetString("MouseLeftButtonUp", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseMiddleButtonDown {
            get {
                return ResourceManager.GetString("MouseMiddleButtonDown", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseMiddleButtonUp
        {
            get
            {
                return ResourceManager.GetString("MouseMiddleButtonUp", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseRightButtonDown
        {
            get
            {
                return ResourceManager.GetString("MouseRightButtonDown", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseRightButtonUp
        {
            get
            {
                return ResourceManager.GetString("MouseRightButtonUp", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseWheelDown
        {
            get
            {
                return ResourceManager.GetString("MouseWheelDown", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MouseWheelUp
        {
            get
            {
                return ResourceManager.GetString("MouseWheelUp", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NumMult
        {
            get
            {
                return ResourceManager.GetString("NumMult", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NumDivide
        {
            get
            {
                return ResourceManager.GetString("NumDivide", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NumSub
        {
            get
            {
                return ResourceManager.GetString("NumSub", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NumPlus
        {
            get
            {
                return ResourceManager.GetString("NumPlus", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SpaceEvenly
        {
            get
            {
                return ResourceManager.GetString("SpaceEvenly", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Clear
        {
            get
            {
                return ResourceManager.GetString("Clear", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string RotationalView
        {
            get
            {
                return ResourceManager.GetString("RotationalView", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Profile
        {
            get
            {
                return ResourceManager.GetString("Profile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Activate
        {
            get
            {
                return ResourceManager.GetString("Activate", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string LoadedProfile
        {
            get
            {
                return ResourceManager.GetString("LoadedProfile", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Copy
        {
            get
            {
                return ResourceManager.GetString("Copy", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string AlwaysCopyDefaultCommand
        {
            get
            {
                return ResourceManager.GetString("AlwaysCopyDefaultCommand", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string DefaultCommand
        {
            get
            {
                return ResourceManager.GetString("DefaultCommand", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string DefaultCommandText
        {
            get
            {
                return ResourceManager.GetString("DefaultCommandText", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Product
        {
            get
            {
                return ResourceManager.GetString("Product", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Product_SST_Info
        {
            get
            {
                return ResourceManager.GetString("Product_SST_Info", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Product_Tab_Tip
        {
            get
            {
                return ResourceManager.GetString("Product_Tab_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Programming
        {
            get
            {
                return ResourceManager.GetString("Programming", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Programming_Tab_Tip
        {
            get
            {
                return ResourceManager.GetString("Programming_Tab_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Settings
        {
            get
            {
                return ResourceManager.GetString("Settings", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Settings_Tab_Tip
        {
            get
            {
                return ResourceManager.GetString("Settings_Tab_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support
        {
            get
            {
                return ResourceManager.GetString("Support", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Contact_Link
        {
            get
            {
                return ResourceManager.GetString("Support_Contact_Link", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Contact_Link_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Contact_Link_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Download_Link
        {
            get
            {
                return ResourceManager.GetString("Support_Download_Link", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Download_Link_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Download_Link_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Manual_Link
        {
            get
            {
                return ResourceManager.GetString("Support_Manual_Link", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Manual_Link_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Manual_Link_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Profile_Link
        {
            get
            {
                return ResourceManager.GetString("Support_Profile_Link", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Profile_Link_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Profile_Link_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Tips_Link
        {
            get
            {
                return ResourceManager.GetString("Support_Tips_Link", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Tips_Link_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Tips_Link_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Support_Tab_Tip
        {
            get
            {
                return ResourceManager.GetString("Support_Tab_Tip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Axis
        {
            get
            {
                return ResourceManager.GetString("Axis", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SelectedForce
        {
            get
            {
                return ResourceManager.GetString("SelectedForce", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ForceUnit
        {
            get
            {
                return ResourceManager.GetString("ForceUnit", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SetForces
        {
            get
            {
                return ResourceManager.GetString("SetForces", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Force
        {
            get
            {
                return ResourceManager.GetString("Force", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SaveForces
        {
            get
            {
                return ResourceManager.GetString("SaveForces", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ReloadLastSavedForces
        {
            get
            {
                return ResourceManager.GetString("ReloadLastSavedForces", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ResetToDefaults
        {
            get
            {
                return ResourceManager.GetString("ResetToDefaults", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ResetToDefaultForces
        {
            get
            {
                return ResourceManager.GetString("ResetToDefaultForces", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string KilogramsForce
        {
            get
            {
                return ResourceManager.GetString("KilogramsForce", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string NewtonMeters
        {
            get
            {
                return ResourceManager.GetString("NewtonMeters", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string PoundsForceFoot
        {
            get
            {
                return ResourceManager.GetString("PoundsForceFoot", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string PresisionAim
        {
            get
            {
                return ResourceManager.GetString("PresisionAim", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string DPISettings
        {
            get
            {
                return ResourceManager.GetString("DPISettings", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Mode
        {
            get
            {
                return ResourceManager.GetString("Mode", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string FlightStick
        {
            get
            {
                return ResourceManager.GetString("FlightStick", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Throttle
        {
            get
            {
                return ResourceManager.GetString("Throttle", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Panel
        {
            get
            {
                return ResourceManager.GetString("Panel", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string New
        {
            get
            {
                return ResourceManager.GetString("New", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Test
        {
            get
            {
                return ResourceManager.GetString("Test", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SaveAs
        {
            get
            {
                return ResourceManager.GetString("SaveAs", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Open
        {
            get
            {
                return ResourceManager.GetString("Open", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Save
        {
            get
            {
                return ResourceManager.GetString("Save", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Apply
        {
            get
            {
                return ResourceManager.GetString("Apply", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string DriverNotLoaded
        {
            get
            {
                return ResourceManager.GetString("DriverNotLoaded", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string DriverVersion
        {
            get
            {
                return ResourceManager.GetString("DriverVersion", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SoftwareVersion
        {
            get
            {
                return ResourceManager.GetString("SoftwareVersion", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Application
        {
            get
            {
                return ResourceManager.GetString("Application", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string eclipse_BrowseTip
        {
            get
            {
                return ResourceManager.GetString("eclipse_BrowseTip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string eclipse_AddTip
        {
            get
            {
                return ResourceManager.GetString("eclipse_AddTip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string eclipse_DeleteTip
        {
            get
            {
                return ResourceManager.GetString("eclipse_DeleteTip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string eclipse_UpdateTip
        {
            get
            {
                return ResourceManager.GetString("eclipse_UpdateTip", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Travel {
            get {
                return ResourceManager.GetString("Travel", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string FunAndGames {
            get {
                return ResourceManager.GetString("FunAndGames", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MusicAndVideo {
            get {
                return ResourceManager.GetString("MusicAndVideo", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Finance {
            get {
                return ResourceManager.GetString("Finance", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SocialNetworking {
            get {
                return ResourceManager.GetString("SocialNetworking", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string HealthAndWellbeing {
            get {
                return ResourceManager.GetString("HealthAndWellbeing", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string News {
            get {
                return ResourceManager.GetString("News", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Communication {
            get {
                return ResourceManager.GetString("Communication", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Entertainment {
            get {
                return ResourceManager.GetString("Entertainment", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Work {
            get {
                return ResourceManager.GetString("Work", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Sport {
            get {
                return ResourceManager.GetString("Sport", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Shopping {
            get {
                return ResourceManager.GetString("Shopping", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MyDocuments {
            get {
                return ResourceManager.GetString("MyDocuments", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MyPictures {
            get {
                return ResourceManager.GetString("MyPictures", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MyVideos {
            get {
                return ResourceManager.GetString("MyVideos", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string MyMusic {
            get {
                return ResourceManager.GetString("MyMusic", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Internet {
            get {
                return ResourceManager.GetString("Internet", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string CyborgIntro
        {
            get
            {
                return ResourceManager.GetString("CyborgIntro", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string CyborgRATIntro
        {
            get
            {
                return ResourceManager.GetString("CyborgRATIntro", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ProFlightIntro
        {
            get
            {
                return ResourceManager.GetString("ProFlightIntro", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ProFlightCombatIntro {
            get {
                return ResourceManager.GetString("ProFlightCombatIntro", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string GalrazoIntro
        {
            get
            {
                return ResourceManager.GetString("GalrazoIntro", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string CyborgRATSingleSliderDPIAdjustment
        {
            get
            {
                return ResourceManager.GetString("RAT_SingleSliderDPIAdjustment", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string CyborgRATDoubleSliderDPIAdjustment
        {
            get
            {
                return ResourceManager.GetString("RAT_DoubleSliderDPIAdjustment", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string CyborgRATPrecisionAim
        {
            get
            {
                return ResourceManager.GetString("RAT_PrecisionAim", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string SelectLanguage
        {
            get
            {
                return ResourceManager.GetString("SelectLanguage", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Run
        {
            get
            {
                return ResourceManager.GetString("Run", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Delete_text
        {
            get
            {
                return ResourceManager.GetString("Delete", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Red
        {
            get
            {
                return ResourceManager.GetString("Red", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Amber
        {
            get
            {
                return ResourceManager.GetString("Amber", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string Green
        {
            get
            {
                return ResourceManager.GetString("Green", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ExportProgramming
        {
            get
            {
                return ResourceManager.GetString("ExportProgramming", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string ImportProgramming
        {
            get
            {
                return ResourceManager.GetString("ImportProgramming", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string lblPrecisionAim
        {
            get
            {
                return ResourceManager.GetString("lblPrecisionAim", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string btnResetToDefaults
        {
            get
            {
                return ResourceManager.GetString("btnResetToDefaults", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string btnApply
        {
            get
            {
                return ResourceManager.GetString("btnApply", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
        public static string lblDPISettings
        {
            get
            {
                return ResourceManager.GetString("lblDPISettings", global::System.Threading.Thread.CurrentThread.CurrentUICulture);
            }
        }
    }
}

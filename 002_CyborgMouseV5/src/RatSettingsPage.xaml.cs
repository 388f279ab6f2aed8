/*
 * A WPF settings page that ties one chosen mouse edition to a connected device, shows its DPI
 * values for four modes plus a precision value, and writes user edits back to it. The device is
 * accepted only when its alias GUID matches the edition's GUID; it is then wrapped in a DpiDevice,
 * and a ReadMouseMode reader is started that reports mode switches made on the mouse. Profile
 * events (editor focus, language, device change) and the DPI and precision controls drive the
 * traffic. InitEvents runs from OnApplyTemplate, and the reader is started and stopped by load,
 * unload and editor focus changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using Zalvazo.Interfaces;
using Zalvazo.Devices;
using Zalvazo.DeviceSeeds;


namespace CyborgMouse_V5
{
    /// <summary>
    /// Interaction logic for RatSettingsPage.xaml
    /// </summary>
    public partial class RatSettingsPage : System.Windows.Controls.UserControl, Zalvazo.Interfaces.IWPFSettingsPage
    {


        /// <summary>
        /// Alias a device must report to be opened; it starts equal to the Rat9 GUID, so before
        /// SetRatEdition only that edition matches.
        /// </summary>
        Guid m_controllerAlias = new Guid( "ad4560db-1749-405c-a571-b09790fd7fc4" );

        public enum RatEdition { Rat5 = 0, Rat7, Rat9, StealthMouse, Rat7Contagion, Rat7Albino }

        /// <summary>
        /// Background mode reader for the open device; null while no device is open or after a
        /// device switch.
        /// </summary>
        private ReadMouseMode m_readMouseMode;

        #region Setup and Destruction

        /// <summary>
        /// Until an edition is chosen, the big display shows Mode1 and the DPI control uses the
        /// 6400 setting.
        /// </summary>
        public RatSettingsPage()
        {
            InitializeComponent();

            DpiBigDisplay.SetDpiMode( DPI_Mode.Mode1 );

            Loaded += new RoutedEventHandler( Settings_Loaded );
            Unloaded += new RoutedEventHandler( Settings_Unloaded );

            DpiControl.Dpi = DpiSliders.SliderDpi.dpi6400;
        }

        /// <summary>
        /// Stops the mode reader if the page is finalized while one still exists.
        /// </summary>
        ~RatSettingsPage()
        {
            DestroyReadMouseModeThread();
        }

        /// <summary>
        /// Subscribes before Start so the first reported mode change reaches MouseModeChanged.
        /// </summary>
        private void CreateReadMouseModeThread( DpiDevice device )
        {
            m_readMouseMode = new ReadMouseMode( device );
            m_readMouseMode.MouseModeChanged +=
                new EventHandler<MouseModeEventArgs>( MouseModeChanged );
            m_readMouseMode.Start();
        }

        /// <summary>
        /// Stop runs before unsubscribing; removing a fresh delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        private void DestroyReadMouseModeThread()
        {
            if( m_readMouseMode != null )
            {
                m_readMouseMode.Stop();

                m_readMouseMode.MouseModeChanged -=
                    new EventHandler<MouseModeEventArgs>( MouseModeChanged );

                m_readMouseMode = null;
            }
        }

        /// <summary>
        /// Hides all six images first so exactly one shows after the switch; a value outside the
        /// enum leaves all hidden and keeps the previous alias. For example Rat5 sets the Rat5
        /// alias and the 4000 DPI setting.
        /// </summary>
        public void SetRatEdition( RatEdition rat )
        {
            Rat7Image.Visibility = Visibility.Hidden;
            Rat9Image.Visibility = Visibility.Hidden;
            Rat5Image.Visibility = Visibility.Hidden;
            Rat7ContagionImage.Visibility = Visibility.Hidden;
            StealthMouseImage.Visibility = Visibility.Hidden;
            Rat7AlbinoImage.Visibility = Visibility.Hidden;

            switch( rat )
            {
                case RatEdition.Rat7Albino:
                    m_controllerAlias = new Guid( "ebd1eff2-e21c-4e06-b8ae-b1b96e38bbcb" );
                    Rat7AlbinoImage.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi6400;
                    break;

                case RatEdition.Rat7Contagion:
                    m_controllerAlias = new Guid( "2f5bfa24-2ef9-4cb1-becb-3fbdc054962b" );
                    Rat7ContagionImage.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi6400;
                    break;

                case RatEdition.Rat5:
                    m_controllerAlias = new Guid( "9089e681-30ab-4a7f-901b-20e9634ce580" );
                    Rat5Image.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi4000;
                    break;

                case RatEdition.Rat7:
                    m_controllerAlias = new Guid( "fa5bd368-039f-4360-882d-6aae5d56557e" );
                    Rat7Image.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi5600;
                    break;

                case RatEdition.Rat9:
                    m_controllerAlias = new Guid( "ad4560db-1749-405c-a571-b09790fd7fc4" );
                    Rat9Image.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi5600;
                    break;

                case RatEdition.StealthMouse:
                    m_controllerAlias = new Guid( "cdafc361-948a-4973-989a-29affdef280f" );
                    StealthMouseImage.Visibility = Visibility.Visible;
                    DpiControl.Dpi = DpiSliders.SliderDpi.dpi5600;
                    break;
            }

            // check if the mouse is still plugged in, and just open the correct mouse
            if( Seeds.Instance.PluggedInSeed != null )
            {
                // Retried here because the alias just changed, so a plugged-in device that failed
                // to match before may match now.
                if( OpenMouseAsDPIDevice( Seeds.Instance.PluggedInSeed.LinkName ) )
                    ReadAndSetDpiFromMouse();
            }

            // The page is enabled whenever the current seed is plugged in, whatever the open
            // attempt returned.
            if( Seeds.Instance.CurSeedPluggedIn )
                IsEnabled = true;

        }

        /// <summary>
        /// Explicit interface setter that forwards to the WPF IsEnabled property of the control.
        /// </summary>
        bool IWPFSettingsPage.IsEnabled
        {
            set
            {
                this.IsEnabled = value;
            }
        }

        /// <summary>
        /// Events are wired before the device probe so later device, focus and control changes
        /// reach the handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitEvents();

            // check if the mouse is still plugged in, and just open the correct mouse
            if( Seeds.Instance.PluggedInSeed != null )
            {
                if( OpenMouseAsDPIDevice( Seeds.Instance.PluggedInSeed.LinkName ) )
                    ReadAndSetDpiFromMouse();
            }

            if( Seeds.Instance.CurSeedPluggedIn )
                IsEnabled = true;
        }

        #endregion



        #region Loading Unloading

        /// <summary>
        /// Null until a device with the matching alias is opened and set back to null on a device
        /// switch, which is why every handler checks it first.
        /// </summary>
        private Zalvazo.Devices.DpiDevice m_deviceDPI;

        // no args
        private void Settings_Loaded( object sender, RoutedEventArgs e )
        {
            // Only refreshes when a device is open and the page is visible; otherwise the reader
            // stays as it was.
            if( m_deviceDPI == null )
                return;

            if( Visibility != Visibility.Visible )
                return;

            if( m_readMouseMode != null )
                m_readMouseMode.Start();

            ReadAndSetDpiFromMouse();
        }


        //no args
        private void Settings_Unloaded( object sender, RoutedEventArgs e )
        {
            // The reader is only stopped, not destroyed, so a later Loaded can start it again.
            if( m_readMouseMode != null )
                m_readMouseMode.Stop();
        }

        #endregion

        #region Localisation

        public void ApplyLocalisationStrings()
        {
            DpiControl.ApplyLocalisationStrings();
            PrecisionAimControl.ApplyLocalisationStrings();
        }
        #endregion

        #region Events

        private IProfileEvents m_events;

        public void InitEvents()
        {
            // If no profile events instance exists, only the DPI and precision control events get
            // wired.
            m_events = Zalvazo.ProfileEvents.EventsInstance.Events;

            if( m_events != null )
            {
                m_events.EditorGotFocus.Register( Handler_EditorGotFocus );
                m_events.EditorLostFocus.Register( Handler_EditorLostFocus );
                m_events.LanguageChanged.Register( Handler_LanguageChanged );
                m_events.DeviceChanged.Register( this.Handler_DeviceChanged );
            }

            PrecisionAimControl.ValueChanged += PrecisionAimControl_ValueChanged;

            DpiControl.ModeChanged += DpiControl_ModeChanged;
            DpiControl.ValueChanged += DpiControl_ValueChanged;
            DpiControl.SendCommitToDevice += DpiControl_SendCommitToDevice;
            DpiControl.SendResetToDevice += DpiControl_SendResetToDevice;
        }

        public void Uninitialize()
        {
            UnregisterEvents();
        }

        private void UnregisterEvents()
        {
            // With no profile events, this returns before the control handlers are removed as
            // well.
            if( m_events == null )
                return;

            m_events.EditorGotFocus.Unregister( Handler_EditorGotFocus );
            m_events.EditorLostFocus.Unregister( Handler_EditorLostFocus );
            m_events.LanguageChanged.Unregister( Handler_LanguageChanged );
            m_events.DeviceChanged.Unregister( this.Handler_DeviceChanged );

            PrecisionAimControl.ValueChanged -= PrecisionAimControl_ValueChanged;

            DpiControl.ModeChanged -= DpiControl_ModeChanged;
            DpiControl.ValueChanged -= DpiControl_ValueChanged;
            DpiControl.SendCommitToDevice -= DpiControl_SendCommitToDevice;
            DpiControl.SendResetToDevice -= DpiControl_SendResetToDevice;
        }

        /// <summary>
        /// One value is written to both axes; ReadPrecisionSlider later shows only the X value.
        /// </summary>
        private void PrecisionAimControl_ValueChanged( object sender, PrecisionAimEventArgs e )
        {
            if( m_deviceDPI != null )
            {
                m_deviceDPI.PrecisionX = e.Value;
                m_deviceDPI.PrecisionY = e.Value;
            }
        }

        private void DpiControl_ModeChanged( object sender, DpiModeChangedEventArgs e )
        {
            // The display follows the chosen mode even with no device; the mode enum is passed to
            // the device as its integer index.
            DpiBigDisplay.SetDpiMode( e.mode );

            if( m_deviceDPI != null )
                m_deviceDPI.SetCurrentDpiMode( (int)e.mode );
        }

        private void DpiControl_ValueChanged( object sender, DpiValueChangedEventArgs e )
        {
            // Writes the pair for that mode without calling Commit; committing is done by the
            // SendCommitToDevice handler.
            if( m_deviceDPI != null )
                m_deviceDPI.MouseDpi( (int)e.mode, new DpiPair( e.x, e.y ) );
        }

        private void DpiControl_SendResetToDevice( object sender, EventArgs e )
        {
            if( m_deviceDPI != null )
            {
                // Reset, then Commit, then re-read, so the controls show the values the device
                // holds after the reset.
                m_deviceDPI.Reset();
                m_deviceDPI.Commit();
                ReadAndSetDpiFromMouse();
            }
        }

        private void DpiControl_SendCommitToDevice( object sender, EventArgs e )
        {
            if( m_deviceDPI != null )
                m_deviceDPI.Commit();
        }

        private void Handler_DeviceChanged( Zalvazo.CustomArgs.DeviceChangedArgs args )
        {
            // A null device marks a switch: the device is dropped, the page disabled and the
            // reader destroyed.
            if( args.Device == null )
            {
                // SWITCHING
                m_deviceDPI = null;
                this.IsEnabled = false;
                DestroyReadMouseModeThread();
                return;
            }
            else if( OpenMouseAsDPIDevice( args.Device.LinkName ) )
                ReadAndSetDpiFromMouse();
        }

        // no args
        private void Handler_EditorGotFocus( EventArgs args )
        {
            // On editor focus the controls are refreshed from the device and mode polling pauses;
            // losing focus resumes it.
            if( m_deviceDPI != null )
                ReadAndSetDpiFromMouse();

            if( m_readMouseMode != null )
                m_readMouseMode.Stop();
        }

        // no args
        private void Handler_EditorLostFocus( EventArgs args )
        {
            if( m_readMouseMode != null )
                m_readMouseMode.Start();
        }

        //no args
        private void Handler_LanguageChanged( Zalvazo.CustomArgs.NoArgs args )
        {
            ApplyLocalisationStrings();
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Returns true only when the alias matches; the new DpiDevice replaces any earlier one and
        /// gets a fresh reader.
        /// </summary>
        private bool OpenMouseAsDPIDevice( string LinkName )
        {
            // if our device is connected

            if( TorontoDevice.GetAlias( LinkName ).CompareTo( m_controllerAlias ) != 0 )
                return false;

            Device mouseDevice = new Device( LinkName );

            if( mouseDevice == null )
                return false;

            m_deviceDPI = new DpiDevice( mouseDevice );

            // mouse thread
            DestroyReadMouseModeThread();
            CreateReadMouseModeThread( m_deviceDPI );

            // The reader is started again only when the page is loaded and visible.
            if( IsLoaded && Visibility == Visibility.Visible )
                m_readMouseMode.Start();

            IsEnabled = true;

            return true;
        }

        #endregion

        #region Mouse Read And Set

        private void MouseModeChanged( object sender, MouseModeEventArgs e )
        {
            // The reported mode is an integer cast to DPI_Mode; a mode equal to the control's
            // current one is skipped to avoid switching the page again.
            DPI_Mode readMode = (DPI_Mode)e.Mode;

            if( readMode == DpiControl.CurrentDpiSetting.Mode )
                return;

            // None means no mode was read, so the page keeps its current mode.
            if( readMode != DPI_Mode.None )
                DpiControl.SetPageMode( readMode );
        }

        /// <summary>
        /// Returns null without a device; SetDpiValues then receives null for that mode.
        /// </summary>
        private DpiPair ReadDpiFromMouse( DPI_Mode mode )
        {
            if( m_deviceDPI == null )
                return null;

            return m_deviceDPI.MouseDpi( (int)mode );
        }

        private DpiPair ReadPrecisionSlider()
        {
            if( m_deviceDPI == null )
                return null;

            int nPrecisionX = m_deviceDPI.PrecisionX;
            int nPrecisionY = m_deviceDPI.PrecisionY;

            // A negative reading on either axis counts as unreadable, for example X = -1 gives
            // null and the precision control keeps its value.
            if( nPrecisionX < 0 || nPrecisionY < 0 )
                return null;

            return new DpiPair( nPrecisionX, nPrecisionY );
        }

        private void ReadAndSetDpiFromMouse()
        {
            // Reads the four modes in order Mode1 to Mode4 and pushes each pair straight into the
            // DPI control, then sets the precision control from X when it is readable.
            DpiPair cur = null;

            cur = ReadDpiFromMouse( DPI_Mode.Mode1 );
            DpiControl.SetDpiValues( DPI_Mode.Mode1, cur );

            cur = ReadDpiFromMouse( DPI_Mode.Mode2 );
            DpiControl.SetDpiValues( DPI_Mode.Mode2, cur );

            cur = ReadDpiFromMouse( DPI_Mode.Mode3 );
            DpiControl.SetDpiValues( DPI_Mode.Mode3, cur );

            cur = ReadDpiFromMouse( DPI_Mode.Mode4 );
            DpiControl.SetDpiValues( DPI_Mode.Mode4, cur );

            cur = ReadPrecisionSlider();
            if( cur != null )
                PrecisionAimControl.Value = cur.X;
        }

        #endregion
    }


}

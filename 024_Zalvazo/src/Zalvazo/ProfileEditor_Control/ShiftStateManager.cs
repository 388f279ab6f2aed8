/*
 * Tracks which shift state of a controller profile is active, based on the live button values of
 * open HID devices. NewProfileData, which ControlDataChange also reruns, caches the profile, the
 * controller and its ShiftList, and UpdateShiftButtonList rebuilds lShiftButtons, the controller
 * buttons named in any shift's ButtonCombo. On a control event, the first CheckShiftStateSelected
 * finds the device reader that owns the sending control. If the control's Hid is a shift button,
 * the second overload scores each shift against that reader's button values and raises
 * ShiftStateChanged when the winner's Guid differs from sCurrentShiftState. Device readers are
 * kept in one static list shared by every instance.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using Zalvazo.Interfaces;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using BraveRia.Schema.SD;

namespace Zalvazo.ProfileEditor_Control
{
    internal partial class ShiftStateManager
    {
        private BraveRia.Schema.SD.Profile pProfile;
        private BraveRia.Schema.SD.Controller cController;
        private BraveRia.Schema.SD.ShiftList slShiftList;
        /// <summary>
        /// Static, so readers added or removed through any instance are seen by all; filled by
        /// HidDeviceOpened and pruned by HidDeviceClosed.
        /// </summary>
        private static List<HidDeviceReader> lDeviceReaders = new List<HidDeviceReader>();
        /// <summary>
        /// Controller buttons whose Hid appears in some shift's ButtonCombo; rebuilt from scratch
        /// by UpdateShiftButtonList and read by IsShiftButton and CheckShiftStateSelected.
        /// </summary>
        private List<ControlButton> lShiftButtons = new List<ControlButton>();

        /// <summary>
        /// Last selected shift, compared by Guid so a different Shift object with the same Guid
        /// raises no change; ShiftStateSelectionChange also overwrites it directly.
        /// </summary>
        private BraveRia.Schema.SD.Shift sCurrentShiftState;
        private Handler<ShiftStateSelectionChangeArgs> ShiftStateChanged;

        public ShiftStateManager()
        {
            InitEvents();
        }
        #region Event handlers for processing events as they occur

        private void HidDeviceOpened(HidDeviceOpenedArgs args)
        {
            lDeviceReaders.Add(args.HidDevice);
        }

        private void HidDeviceClosed(HidDeviceClosedArgs args)
        {
            HidDeviceReader hdr = null;

            // The loop keeps overwriting hdr, so when several readers share a LinkName only the
            // last one is removed.
            foreach (HidDeviceReader hd in lDeviceReaders)
                if (args.LinkName == hd.LinkName)
                    hdr = hd;

            if (hdr != null)
                lDeviceReaders.Remove(hdr);
        }

        private void ShiftStateSelectionChange(ShiftStateSelectionChangeArgs args)
        {
            sCurrentShiftState = args.ShiftState;
        }

        private void NewProfileData(NewProfileDataArgs args)
        {
            PR("Reconfiguring for new device");
            pProfile = args.Profile;
            cController = args.Controller;

            if (pProfile == null || cController == null)
                return;

            // Searched recursively under the controller; if nothing is found the result is null
            // and UpdateShiftButtonList leaves lShiftButtons empty.
            slShiftList = cController.FindChildRecursive(ShiftList.StaticTag) as ShiftList;

            UpdateShiftButtonList();

            PR("Reconfigured for new device");
        }

        private void CheckShiftStateSelected(HidControlEventArgs args)
        {
            uint hid = args.Id;
            HidDeviceReader hdrOwner = null;

            // The owner is found by reference equality of the sender against each reader's
            // ControlButtons, then its ControlValues; hdrOwner stays null if no open reader holds
            // the control.
            foreach (HidDeviceReader hdr in lDeviceReaders)
            {
                foreach (KeyValuePair<uint, HidControl> button in hdr.ControlButtons)
                {
                    if (button.Value == args.Sender)
                    {
                        hdrOwner = hdr;
                        break;
                    }
                }

                if (hdrOwner != null)
                    break;


                foreach (KeyValuePair<uint, HidControl> value in hdr.ControlValues)
                {
                    if (value.Value == args.Sender)
                    {
                        hdrOwner = hdr;
                        break;
                    }
                }

                if (hdrOwner != null)
                    break;
            }

            // The evaluation runs once per shift button whose Hid equals the event's Id, so a Hid
            // shared by several ControlButtons runs it more than once, and any other control runs
            // nothing.
            foreach (ControlButton cb in lShiftButtons)
            {
                if (cb.Hid == hid)
                {
                    CheckShiftStateSelected(hdrOwner, hid);
                }
            }
        }


        private void CheckShiftStateSelected(HidDeviceReader rhdDeviceReader, uint id)
        {
            Shift shLast = null;
            Shift shDefault = null;
            int nBestScore = 0;

            if (slShiftList == null)
            {
                if (sCurrentShiftState != null)
                {
                    sCurrentShiftState = null;

                    ShiftStateChanged(new ShiftStateSelectionChangeArgs());
                    return;
                }

            }

            if (rhdDeviceReader == null)
                return;

            // A shift with no ButtonCombo, or an empty one, becomes the default, and the last such
            // shift wins. Otherwise each combo button found on this reader adds 1 if its value is
            // above 0. Any found button at 0 or below zeroes the score and stops the count, and
            // buttons absent from the reader are ignored.
            foreach (BraveRia.Base node in slShiftList)
            {
                Shift sh = node as Shift;

                #region Shift state is WorldWide, no buttons involved but we keep track of the last was shift

                if (sh != null)
                {
                    int nScore = 0;
                    ButtonCombo bc = sh.FindChildRecursive(ButtonCombo.StaticTag) as ButtonCombo;

                    if (bc == null)
                    {
                        shDefault = sh;
                    }
                    else if (bc.NChildren == 0)
                    {
                        shDefault = sh;
                    }
                    else
                    {
                        foreach (ButtonHid bhd in bc)
                        {
                            if (rhdDeviceReader.ControlButtons.ContainsKey(bhd.Value))
                            {
                                if (rhdDeviceReader.ControlButtons[bhd.Value].Value > 0)
                                {
                                    nScore++;
                                }
                                else
                                {
                                    nScore = 0;
                                    break;
                                }
                            }
                        }

                        // Ties cancel the leader: if A's combo {1,2} has both buttons pressed it
                        // scores 2 and leads, then C with the same pressed combo also scores 2 and
                        // clears shLast, so a later shift must exceed 2 to win.
                        if (nScore == nBestScore)
                            shLast = null;
                        else if (nScore > nBestScore)
                        {
                            nBestScore = nScore;
                            shLast = sh;
                        }
                    }
                }

                #endregion
            }

            if (shLast == null)
            {
                // A tie above zero means no single combo matches best, so the current state is
                // left unchanged instead of falling back to the default.
                if (nBestScore > 0)
                    return;

                // The default shift, one without buttons, is chosen only when no combo scored at
                // all.
                if (shDefault != null)
                    shLast = shDefault;
            }

            if (shLast == null)
                return;

            // Raises ShiftStateChanged only on the first selection or when the winning Guid
            // differs, so holding the same combo does not fire it again.
            if (sCurrentShiftState == null)
            {
                sCurrentShiftState = shLast;
                ShiftStateChanged(new ShiftStateSelectionChangeArgs(sCurrentShiftState));
            }
            else if (shLast.Guid != sCurrentShiftState.Guid)
            {
                sCurrentShiftState = shLast;
                ShiftStateChanged(new ShiftStateSelectionChangeArgs(sCurrentShiftState));
            }
        }

        private void ControlDataChange(ControlDataChangeArgs args)
        {
            // Only ButtonCombo edits matter because they change which buttons are shift buttons;
            // the whole setup is then rerun with the cached profile and controller.
            ButtonCombo bc = args.Data as ButtonCombo;

            if (bc != null)
                NewProfileData(new NewProfileDataArgs(pProfile, cController));
        }
        private void ShiftStateAdded(ShiftStateAddedArgs args)
        {
            UpdateShiftButtonList();
        }

        private void ShiftStateDeleted(ShiftStateDeletedArgs args)
        {
            UpdateShiftButtonList();
        }

        private void UpdateShiftButtonList()
        {
            lShiftButtons.Clear();

            if (slShiftList == null)
                return;

            foreach (BraveRia.Base n in slShiftList)
            {
                Shift shLoop = n as Shift;
                ButtonCombo bc;

                if (shLoop == null)
                    continue;

                bc = shLoop.FindChildRecursive(ButtonCombo.StaticTag) as ButtonCombo;

                if (bc == null)
                    continue;

                foreach (ButtonHid bh in bc)
                {
                    // The ControlList is looked up as a direct child of the controller, once for
                    // each ButtonHid.
                    ControlList lc = cController.FindChild(ControlList.StaticTag) as ControlList;

                    if (lc == null)
                        continue;

                    foreach (BraveRia.Base n2 in lc)
                    {
                        ControlButton b = n2 as ControlButton;
                        ControlSlider cSlider = n2 as ControlSlider;

                        // Adding a standalone button ends the list scan for this ButtonHid; if the
                        // button was already listed, the scan goes on.
                        if (b != null)
                        {
                            if (AddShiftControlButton(b, bh))
                                break;
                        }

                        if (cSlider != null)
                        {
                            foreach (ControlButton cb in cSlider)
                            {
                                if (cb != null)
                                {
                                    if (AddShiftControlButton(cb, bh))
                                        break;
                                }
                            }

                            // The scan of the list stops at the first slider reached, whether or
                            // not one of its buttons matched.
                            break;
                        }
                    }
                }
            }
        }

        private bool AddShiftControlButton(ControlButton cb, ButtonHid bHid)
        {
            bool bAdded = false;
            // Adds cb only when its Hid equals the combo entry and it is not listed yet, and
            // returns true only in that case.
            if (bHid.Value == cb.Hid)
                if (!lShiftButtons.Contains(cb))
                {
                    lShiftButtons.Add(cb);
                    bAdded = true;
                }

            return bAdded;
        }

        /// <summary>
        /// Linear search by Hid over the current shift buttons; returns false while no profile has
        /// filled the list.
        /// </summary>
        public bool IsShiftButton(uint Hid)
        {
            bool bShiftButton = false;

            foreach (ControlButton cb in lShiftButtons)
            {
                if (cb.Hid == Hid)
                {
                    bShiftButton = true;
                    break;
                }
            }

            return bShiftButton;
        }

        #endregion

        #region Private helper functions

        /// <summary>
        /// Calls are dropped from builds without the DEBUG symbol, including evaluation of the
        /// message argument.
        /// </summary>
        [Conditional("DEBUG")]
        private static void PR(string msg)
        {
            Debug.Print("ShiftStateManager: " + msg);
        }

        #endregion
    }
}

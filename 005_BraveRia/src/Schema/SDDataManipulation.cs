using System;
using System.Collections.Generic;
using BraveRia;
using BraveRia.Schema.SD;

namespace Zalvazo.ViewData
{
    /// <summary>
    /// Operations on the profile data that the views and the editor share
    /// </summary>
    public static class SDDataManipulation
    {
        /// <summary>
        /// Give each unprogrammed control of each shift the programmed control with its Hid
        /// along the shift's chain of fallback shifts; a chain that ends or loops gives none
        /// </summary>
        public static void UpdateFallbacks(ShiftList shiftList)
        {
            if (null == shiftList)
            {
                return;
            }
            List<Shift> shifts = new List<Shift>();
            new EnumNodes().Enum(shiftList, delegate(Base node)
            {
                Shift shift = node as Shift;
                if (null != shift)
                {
                    shifts.Add(shift);
                }
                return EnumNodesState.Continue;
            });
            foreach (Shift shift in shifts)
            {
                Base list = shift.FindChild(AssignmentList.StaticTag);
                if (null == list)
                {
                    continue;
                }
                new EnumNodes().Enum(list, delegate(Base node)
                {
                    ControlProgrammable control = node as ControlProgrammable;
                    if (null != control)
                    {
                        control.RoleFallbackEndPoint = control.Programmed ? null : FindFallback(shifts, shift, control.Hid);
                    }
                    return EnumNodesState.Continue;
                });
            }
        }

        private static ControlProgrammable FindFallback(List<Shift> shifts, Shift shift, uint hid)
        {
            List<Shift> visited = new List<Shift>();
            visited.Add(shift);
            for (Shift next = shifts.Find(delegate(Shift s) { return s.Guid == shift.Fallback; });
                null != next && !visited.Contains(next);
                next = shifts.Find(delegate(Shift s) { return s.Guid == next.Fallback; }))
            {
                ControlProgrammable control = next.FindControl(hid) as ControlProgrammable;
                if (null != control && control.Programmed)
                {
                    return control;
                }
                visited.Add(next);
            }
            return null;
        }

        /// <summary>
        /// The Hids of the buttons that select a shift
        /// </summary>
        /// <returns>the list, or null without a shift list</returns>
        public static List<uint> GetShiftSelectionButtonList(ShiftList shiftList)
        {
            if (null == shiftList)
            {
                return null;
            }
            List<uint> hids = new List<uint>();
            foreach (Base node in shiftList)
            {
                Base combo = (node is Shift) ? node.FindChild(ButtonCombo.StaticTag) : null;
                if (null != combo)
                {
                    foreach (Base b in combo)
                    {
                        ButtonHid button = b as ButtonHid;
                        if (null != button && !hids.Contains(button.Value))
                        {
                            hids.Add(button.Value);
                        }
                    }
                }
            }
            return hids;
        }

        /// <summary>
        /// Find a command of a list
        /// </summary>
        /// <returns>the command, or null</returns>
        public static Command FindCommand(CommandList commandList, Guid guid)
        {
            return (null == commandList) ? null : commandList.GetCommand(guid);
        }
    }
}

/*
 * Settings page contract: reapply localised strings, release resources, set enabled state.
 */
using System;

namespace Zalvazo.Interfaces
{
    [CLSCompliant(false)]
    public interface IWPFSettingsPage
    {
        void ApplyLocalisationStrings();
        void Uninitialize();
        bool IsEnabled { set; }
    }
}

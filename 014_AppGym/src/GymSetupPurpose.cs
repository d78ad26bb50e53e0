using System;
using Gtk;
using ValtaTro.Addins;
using App.Strings;
using Warehouse.Presentation;
using Warehouse.Presentation.SetupAssistant;

namespace App.Gym
{
    /// <summary>
    /// Start-up assistant purpose that sets the program up for a gym.
    /// </summary>
    [Extension("/Warehouse/Presentation/SetupAssistant/Purpose")]
    public class GymSetupPurpose : PurposeBase
    {
        /// <summary>
        /// Stays null until GetSelectionWidget runs, so Select and the toggle handler must tolerate
        /// or never meet an unbuilt picker.
        /// </summary>
        ComboBoxText cmbMode;

        public override int Ordinal { get { return 3; } }

        public override string[] Modules { get { return new[] { StringTable.GetGymModule() }; } }

        protected override string Label
        { get { return Warehouse.Business.Translator.GetString(StringTable.GetGymPurpose(), null); } }

        public override Image Image { get { return FormHelper.LoadImage(StringTable.GetGymImage(), 220, 170); } }

        /// <summary>
        /// Adds the gym mode picker below the purpose button; the picker is
        /// only enabled while the button is active.
        /// </summary>
        public override Widget GetSelectionWidget(ref RadioButton x)
        {
            Widget lay = base.GetSelectionWidget(ref x);
            // Starts from the saved mode, or Gym when no scheduling profile exists yet.
            cmbMode = GymSettingsPage.BuildModeCombo(StringTable.GetGymModeLabel(), SchedulingConfiguration.Instance?.Mode ?? FacilityType.Gym);
            cmbMode.MarginStart = 24;
            cmbMode.Halign = Align.Start;
            // Sensitivity is synced here and again on every toggle, so the picker is only usable
            // while the gym purpose is the chosen one.
            cmbMode.Sensitive = button.Active;
            button.Toggled += OnButtonToggled;
            Box box = new Box(Orientation.Vertical, 4);
            box.Append(lay);
            box.Append(cmbMode);
            box.ShowAll();
            return box;
        }

        public override void Select()
        {
            // the member desk becomes the start page
            Warehouse.Business.BusinessDomain.AppConfiguration.StartupPageClass = typeof(MemberDeskPage).FullName;
            SchedulingConfiguration profile = SchedulingConfiguration.Instance;
            if (profile != null && cmbMode != null)
            {
                // The mode is written only when both the profile and the picker exist; otherwise
                // the stored mode is left as it was.
                profile.Mode = GymSettingsPage.ReadMode(cmbMode);
            }
        }

        void OnButtonToggled(object o, EventArgs x)
        { cmbMode.Sensitive = button.Active; }
    }
}

using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.SafetyIndependence.SK2
{
    /// <summary>
    /// This class overrides the command 'Save and Send Archive'. If in the project a safety object is contained,
    /// the 'save and send archive' of the Safety plugin will be injected, in the other case the standard command is injected.
    /// </summary>
    [TypeGuid("{A77EE16D-A3D0-4246-915D-823421B36095}")]
    class SafetyOverriddenSaveSendArchiveCommand : AbstractSafetyOverriddenCommand
    {
        /// <summary>
        /// Guid of the standard command being overridden.
        /// </summary>
        private static readonly Guid CMDGUID_ORIGINAL = new Guid("{8184767E-1AE4-4071-A04D-A7E9D5A678F1}");

        public SafetyOverriddenSaveSendArchiveCommand()
        {
            CmdGuidOriginal = CMDGUID_ORIGINAL;
            // The safety version is made once in the constructor and kept whether or not it is
            // used.
            InjectedCmd = APEnvironment.CreateSendSaveArchiveCommand();
        }

        protected override bool UseInjectedCmd()
        {
            // Checked on each use, so the choice follows the project currently open.
            return BaseIntegrationHelper.ExistsAnySafetyObjectInProject();
        }
    }
}

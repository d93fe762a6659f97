/*
 * Multi-binding converter that turns a Privilege and the current ProgramUI into the display label
 * for that privilege, for one-way bindings only.
 */
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Windows.Data;

namespace PublicSpeakerSharing {
    public sealed class ServicePrivilegeMultiValueConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            // If either value has the wrong type, for example while a binding is still unset, an
            // empty label is shown.
            if (!(values[0] is Privilege) || !(values[1] is ProgramUI))
                return string.Empty;

            Privilege privilege = (Privilege)values[0];
            ProgramUI UI = (ProgramUI)values[1];

            // The label comes from UiLabelResolver, which is passed true and the UI's No text.
            return UiLabelResolver.GetPrivilegeLabel(UI, privilege, true, UI.No);
        }

        public object[] ConvertBack(object value, Type[] targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}

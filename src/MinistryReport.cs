/*
 * Holds data for a WPF user interface: a role view model whose setters raise change notifications,
 * a plain ministry report record with default values, and a one-way converter that shows an enum
 * value's name. The view model relies on ObservableObject's RaisePropertyChanged, and the
 * converter is meant for bindings that never write back.
 */
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System;
using System.Windows;
using Google.Cloud.Firestore;
using Microsoft.WindowsAPICodePack.Shell;
using MicroMvvm;

sealed class RoleViewModel : ObservableObject
{
    /// <summary>
    /// Each setter raises a notification only when the value really changes, so assigning the same
    /// value again does nothing.
    /// </summary>
    public int RoleID { get { return _RoleID; } set { if (_RoleID != value) { _RoleID = value; RaisePropertyChanged(nameof(RoleID)); } } }
    public string RoleName { get { return _RoleName; } set { if (_RoleName != value) { _RoleName = value; RaisePropertyChanged(nameof(RoleName)); } } }
    public int Positions { get { return _Positions; } set { if (_Positions != value) { _Positions = value; RaisePropertyChanged(nameof(Positions)); } } }
    /// <summary>
    /// The list is compared by reference, so adding items to the current list raises no
    /// notification; only assigning a different list does.
    /// </summary>
    public List<DutyAssignment> PositionDisplays { get { return _PositionDisplays; } set { if (_PositionDisplays != value) { _PositionDisplays = value; RaisePropertyChanged(nameof(PositionDisplays)); } } }
    public string GridDisplayText { get { return _GridDisplayText; } set { if (_GridDisplayText != value) { _GridDisplayText = value; RaisePropertyChanged(nameof(GridDisplayText)); } } }
    List<DutyAssignment> _PositionDisplays = new List<DutyAssignment>();
    string _GridDisplayText;
    int _RoleID;
    string _RoleName;
    int _Positions;
}
sealed class MinistryReport
{
    public DateTime Date { get; set; } = DateTime.MinValue;
    /// <summary>
    /// Starts at 0, not null, even though the type allows null.
    /// </summary>
    public int? PersonID { get; set; } = 0;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool SharedInMinistry { get; set; } = false;
    /// <summary>
    /// These nullable fields start as null, so "not entered" can be told apart from zero.
    /// </summary>
    public float? Hours { get; set; } = null;
    public int? BibleStudies { get; set; } = null;
    public int? Credit { get; set; } = null;
    public bool? AP { get; set; } = null;
    public string Remarks { get; set; } = string.Empty;
    public MinistryReport() { }
}

public sealed class EnumNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // A null value fails at GetType and a non-enum value makes Enum.GetName throw; both
            // land in the catch. An enum value with no defined name returns null instead.
            return Enum.GetName(value.GetType(), value);
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Throws, so bindings that use this converter must be one-way.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
}

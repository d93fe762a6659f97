using MicroMvvm;
using NWS_Desktop.Models;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Shared data (data connection)

    /// <summary>
    /// Replaces the territory label that has the same ID, or adds it. From sharing it keeps its timestamp and starts
    /// no sync (as loading in SaveTerritoryLabel).
    /// </summary>
    public void AddUpdateTerritoryLabel(TerritoryLabel territoryLabel, bool fromSharing)
    {
        Application.Current.Dispatcher.Invoke(() => TerritoryLabels.Remove(TerritoryLabels.FirstOrDefault(x => x.ID == territoryLabel.ID)));
        SaveTerritoryLabel(territoryLabel, fromSharing);
    }

    /// <summary>
    /// Replaces the user task that has the same ID, or adds it; fromSharing as in AddUpdateTerritoryLabel.
    /// </summary>
    public void AddUpdateUserTask(UserTask userTask, bool fromSharing)
    {
        Application.Current.Dispatcher.Invoke(() => TasksUser.Remove(TasksUser.FirstOrDefault(x => x.ID == userTask.ID)));
        SaveUserTask(userTask, fromSharing);
    }

    /// <summary>
    /// Replaces the email template that has the same ID, or adds it; from sharing it is not restamped.
    /// </summary>
    public void AddUpdateEmailTemplate(EmailTemplate emailTemplate, bool fromSharing)
    {
        Application.Current.Dispatcher.Invoke(() => EmailTemplates.Remove(EmailTemplates.FirstOrDefault(x => x.ID == emailTemplate.ID)));
        SaveEmailTemplate(emailTemplate, fromSharing);
    }

    /// <summary>
    /// A territory goes to the app while it is checked out, or while it (or an open assignment of it) is offered for
    /// self-assignment.
    /// </summary>
    public bool IsTerritoryAssignedOrAvailableSelfAssign(Territory territory, int territoryId)
    {
        territory ??= TerritoriesList.FirstOrDefault(x => x.ID == territoryId);
        return territory != null && (territory.AllowSelfAssign || TerritoryAssignmentsList.Any(a => a.TerritoryID == territory.ID && (a.AllowSelfAssign || (a.DateAssigned.HasValue && !a.DateCompleted.HasValue))));
    }

    #endregion
}

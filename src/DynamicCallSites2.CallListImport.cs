/*
 * Imports a list of dynamic rows as phone call records and returns a text log of what happened to
 * each row. BuildImportReport reads each row's optional columns and checks the registration and
 * address limits. It then resolves which phone territory the row belongs to, creating one when
 * needed, and adds the record through the view model. Columns named by a string, such as one
 * containing a space, are read through GetRowMember, which binds the member by name at run time.
 * The view model's lists and progress text are shared state that the loop both reads and changes.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.WindowsAPICodePack.Dialogs;
using MimeKit.Utils;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;

internal static partial class DynamicCallSites2
{
    #region Public Methods

    /// <summary>
    /// Returns the whole log rather than throwing: a failure on any row stops the loop, appends the
    /// error text and keeps the lines already logged. When Last_Territory_Added is set, every
    /// accepted row goes into that territory and the per-territory limits are counted against it;
    /// when it is null, each row's own columns choose the territory.
    /// </summary>
    public static string BuildImportReport(List<dynamic> Rows, 
                                           CongregationDataViewModel Call_List_User_Control,
                                           Territory Last_Territory_Added)
    {
        // The "g" pattern with invariant culture gives a short date and short time in the same
        // form on every machine, followed by the version numbers.
        string Import_Progress_Log = DateTime.Now.ToString("g", System.Globalization.CultureInfo.InvariantCulture) + ":" + Environment.NewLine + NWS_Desktop.UI_Objects.ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + Environment.NewLine;
        if (Last_Territory_Added is not null)
        {
            // A selected territory that is not of Phone type ends the import before any row is
            // read, so the log holds only the header and that message.
            if (Last_Territory_Added.Type == TerritoryTypes.Phone)
            {
                Import_Progress_Log += Call_List_User_Control.ProgramUI.Territory + " " + Call_List_User_Control.GetDbTerritoryNumberById(Last_Territory_Added.ID, null) + Environment.NewLine + Environment.NewLine;
            }
            else
            {
                Import_Progress_Log += Call_List_User_Control.ProgramUI.Territory + " " + Call_List_User_Control.GetDbTerritoryNumberById(Last_Territory_Added.ID, null) + Environment.NewLine + Environment.NewLine + Call_List_User_Control.ProgramUI.Call_List_Import_Institution_Program_No_Phone_Territory_Selected_Message + Environment.NewLine;
                return Import_Progress_Log;
            }
        }
        else
        {
            Import_Progress_Log += Call_List_User_Control.ProgramUI.Call_List_Import_Call_Records + " " + Environment.NewLine + Environment.NewLine;
        }
        try
        {
            Call_List_User_Control.ImportProgressText = string.Empty;
            int FirstDynamicRowItem = 0;
            foreach (dynamic Row in Rows)
            {
                // The percentage is computed before the counter moves, so with 4 rows the text
                // reads 0, 25, 50 and 75; it never shows 100 inside this loop.
                Call_List_User_Control.ImportProgressText = string.Format(Call_List_User_Control.ProgramUI.Call_List_Import_Institution_Processing_Percentage, ((double)FirstDynamicRowItem / (double)Rows.Count) * 100) + " ...";
                FirstDynamicRowItem++;
                string Row_Name = string.Empty;
                // Each column is optional and a missing one leaves an empty string. Assigning the
                // dynamic value to a string is converted at run time, so a non-string value throws
                // and ends the import through the general catch.
                if (HelperMethods.HasProperty(Row, "Name"))
                {
                    Row_Name = Row.Name;
                }
                string Row_Phone = string.Empty;
                if (HelperMethods.HasProperty(Row, "Phone"))
                {
                    Row_Phone = Row.Phone;
                }
                else if (HelperMethods.HasProperty(Row, "Phone Number"))
                {
                    // A column name with a space cannot be written as Row.Member, so it is bound
                    // by name through GetRowMember.
                    Row_Phone = GetRowMember((object)Row, "Phone Number");
                }
                string Row_Suburb = string.Empty;
                if (HelperMethods.HasProperty(Row, "Suburb"))
                {
                    Row_Suburb = Row.Suburb;
                }
                else if (HelperMethods.HasProperty(Row, StringResolver.GetString(-280955941)))
                {
                    Row_Suburb = GetRowMember((object)Row, StringResolver.GetString(-280955941));
                }
                // Limit checks run once per row, so once a limit is reached every remaining row is
                // skipped and the same message is appended again for each one. The first two
                // compare the total across all territories using >=.
                if (Call_List_User_Control.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial &&
                    Call_List_User_Control.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                {
                    Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.TerritoryExceedAddressLimitFreeTrial + Environment.NewLine;
                }
                else if (Call_List_User_Control.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold &&
                         Call_List_User_Control.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
                {
                    Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.FeatureAvailableInCongregationGold + Environment.NewLine;
                }
                else if (Call_List_User_Control.TerritoryAddressesList.Count(Address => Address.TerritoryID == Last_Territory_Added?.ID) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
                {
                    Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.TerritoryExceedAddressLimit + Environment.NewLine;
                }
                else if (Call_List_User_Control.TerritoryAddressesList.Count(Address => Address.TerritoryID == Last_Territory_Added?.ID) +
                         Call_List_User_Control.TerritoryAddressApartments.Count(Apartment => Apartment.TerritoryID == Last_Territory_Added?.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                {
                    Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.TerritoryExceedAddressAndApartmentLimit + Environment.NewLine;
                }
                else if (string.IsNullOrWhiteSpace(Row_Phone) == false)
                {
                    // Starts from the selected territory; the lookups below run only when none was
                    // selected.
                    Territory Found_Territory = Last_Territory_Added;
                    int Found_Territory_Number = 0;
                    if (HelperMethods.HasProperty(Row, "Territory"))
                    {
                        // A value that does not parse leaves 0, which skips the direct number
                        // lookup below.
                        _ = int.TryParse(Row.Territory, out Found_Territory_Number);
                    }
                    string Territory_Category_Code = string.Empty;
                    if (HelperMethods.HasProperty(Row, StringResolver.GetString(-280966606)))
                    {
                        Territory_Category_Code = GetRowMember((object)Row, StringResolver.GetString(-280966606));
                    }
                    string Territory_Category_Name = string.Empty;
                    if (HelperMethods.HasProperty(Row, StringResolver.GetString(-280956622)))
                    {
                        Territory_Category_Name = GetRowMember((object)Row, StringResolver.GetString(-280956622));
                    }
                    else if (HelperMethods.HasProperty(Row, StringResolver.GetString(-280966440)))
                    {
                        Territory_Category_Name = GetRowMember((object)Row, StringResolver.GetString(-280966440));
                    }
                    int Category_Territory_Number = 0;
                    if (HelperMethods.HasProperty(Row, StringResolver.GetString(-280956432)))
                    {
                        // A missing or unparsable value leaves 0, which later sends the row to the
                        // unknown territory instead of creating a numbered one.
                        _ = int.TryParse(GetRowMember((object)Row, StringResolver.GetString(-280956432)), out Category_Territory_Number);
                    }
                    if (Found_Territory is null)
                    {
                        if (Found_Territory_Number > 0)
                        {
                            Found_Territory = Call_List_User_Control.TerritoriesList.FirstOrDefault(Territory => Territory.Number == Found_Territory_Number);
                            // A number that matches a non-phone territory is logged as not found.
                            // That territory is cleared, so the lookups below run as for a missing
                            // number.
                            if (Found_Territory is not null && Found_Territory.Type == TerritoryTypes.Phone)
                            {
                                Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.Territory + " " + Call_List_User_Control.GetCategoryName(Found_Territory.ID) + Environment.NewLine;
                            }
                            else
                            {
                                Import_Progress_Log += Environment.NewLine + Environment.NewLine + Call_List_User_Control.ProgramUI.TerritoryNumberFrom + Found_Territory_Number.ToString() + Call_List_User_Control.ProgramUI.NotFoundUsingUnknownInstead + Environment.NewLine;
                                Found_Territory = null;
                            }
                        }
                        if (Found_Territory is null)
                        {
                            // The category matches on either code or name. An empty code or name
                            // in the row is not used for matching.
                            TerritoryCategory Found_Category = Call_List_User_Control.TerritoryCategoriesList.FirstOrDefault(Category => (!string.IsNullOrEmpty(Territory_Category_Code) && Category.Code == Territory_Category_Code) || (!string.IsNullOrEmpty(Territory_Category_Name) && Category.Name == Territory_Category_Name));
                            if (Found_Category is not null)
                            {
                                // Both category and number must match, and the first territory in
                                // list order wins.
                                Territory Category_Territory = Call_List_User_Control.TerritoriesList.FirstOrDefault(Territory => Territory.CategoryID == Found_Category.ID && Territory.Number == Category_Territory_Number);
                                if (Category_Territory is not null)
                                {
                                    Found_Territory = Category_Territory;
                                }
                                else
                                {
                                    Import_Progress_Log += Call_List_User_Control.ProgramUI.TerritoryNumberFrom + Category_Territory_Number.ToString() + StringResolver.GetString(-280954498) + Territory_Category_Name + Call_List_User_Control.ProgramUI.NotFoundUsingUnknownInstead + Environment.NewLine;
                                }
                            }
                            else
                            {
                                // Without a category, the number alone is matched across all
                                // territories, including 0 when the column was absent.
                                Territory Numbered_Territory = Call_List_User_Control.TerritoriesList.FirstOrDefault(Territory => Territory.Number == Category_Territory_Number);
                                if (Numbered_Territory is not null)
                                {
                                    Found_Territory = Numbered_Territory;
                                }
                                else
                                {
                                    Import_Progress_Log += Call_List_User_Control.ProgramUI.TerritoryNumberFrom + Category_Territory_Number.ToString() + Call_List_User_Control.ProgramUI.NotFoundMissingUnknownCategoryAndTerritory + Environment.NewLine;
                                }
                            }
                        }
                    }
                    // Worked case: a row with Territory 12 that matches nothing and no category
                    // number is cleared at the direct lookup. Unless a territory numbered 0
                    // exists, it falls through here with Category_Territory_Number 0 and lands in
                    // the territory numbered -1; the Territory column's number is never used to
                    // create a territory.
                    if (Found_Territory is null)
                    {
                        if (Category_Territory_Number > 0)
                        {
                            Import_Progress_Log += Call_List_User_Control.ProgramUI.TerritoryNumberNotFoundCreatingNew + Category_Territory_Number.ToString() + Environment.NewLine;
                            // A territory created here is always of Phone type, with only ID,
                            // number and type set and no category.
                            Found_Territory = new() { ID = Call_List_User_Control.GenerateUniqueTerritoryId(), Number = Category_Territory_Number, Type = TerritoryTypes.Phone };
                            Call_List_User_Control.AddTerritoryFromList(Found_Territory, false);
                        }
                        else
                        {
                            // -1 is the number this method uses for the unknown territory, both
                            // when finding it and when creating it.
                            Found_Territory = Call_List_User_Control.TerritoriesList.FirstOrDefault(Territory => Territory.Number == -1);
                            if (Found_Territory is not null)
                            {
                                Import_Progress_Log += Call_List_User_Control.ProgramUI.MissingTerritoryNumberUsingUnknownTerritoryDot + Environment.NewLine;
                            }
                            else
                            {
                                Import_Progress_Log += Call_List_User_Control.ProgramUI.MissingTerritoryNumberUnableToFindUnknownTerritoryMessageCreatingUnknownTerritoryDot + Environment.NewLine;
                                Found_Territory = new() { ID = Call_List_User_Control.GenerateUniqueTerritoryId(), Number = -1, Type = TerritoryTypes.Phone };
                                Call_List_User_Control.AddTerritoryFromList(Found_Territory, false);
                            }
                        }
                    }
                    // A territory found by number or category can be of another type; such a row
                    // is not added, and its message is appended without a line break.
                    if (Found_Territory is not null && Found_Territory.Type == TerritoryTypes.Phone)
                    {
                        TerritoryAddress New_Call_List_Record = new()
                        {
                            ID = Call_List_User_Control.GenerateUniqueAddressId(),
                            TerritoryID = Found_Territory.ID,
                            Phone = Row_Phone,
                            Name = Row_Name,
                            Suburb = Row_Suburb
                        };
                        Import_Progress_Log += Call_List_User_Control.ProgramUI.Added_Call_List_Record + " " + Row_Phone + Environment.NewLine;
                        // The record is logged before UpdateAddress runs, so if that call throws,
                        // the log still names this phone ahead of the error text.
                        Call_List_User_Control.UpdateAddress(New_Call_List_Record, false, false);
                    }
                    else if (Found_Territory is not null && Found_Territory.Type != TerritoryTypes.Phone)
                    {
                        Import_Progress_Log += Call_List_User_Control.ProgramUI.Unable_To_Import_Records_Territory_Must_Be_Phone;
                    }
                }
                else
                {
                    // Reached when the phone is empty or whitespace, so the text between the two
                    // messages is blank.
                    Import_Progress_Log += Call_List_User_Control.ProgramUI.Call_List_Import_Skipped_Phone_Dash + Row_Phone + Call_List_User_Control.ProgramUI.Call_List_Import_Skipped_Phone_Not_Valid + Environment.NewLine;
                }
            }
        }
        catch (IOException)
        {
            // An IOException gets the locked-file message instead of the exception text; in both
            // catches, rows after the failing one are not processed.
            Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.Call_List_Import_Error + Environment.NewLine + Call_List_User_Control.ProgramUI.FolderOrFileIsLocked;
        }
        catch (Exception Ex)
        {
            Import_Progress_Log += Environment.NewLine + Call_List_User_Control.ProgramUI.Call_List_Import_Error + Environment.NewLine + Ex.ToString();
        }
        return Import_Progress_Log;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Reads a member whose name is only known as a string by building a C# runtime binder call
    /// site and invoking it. A new site is created on every call and not cached, so each read pays
    /// the binding cost. Callers test HasProperty before calling.
    /// </summary>
    private static dynamic GetRowMember(object Row, string Member_Name)
    {
        // The context type DynamicCallSites2 sets which members are accessible, as seen from this
        // class, and the single argument info describes the row being read.
        CallSite<Func<CallSite, object, object>> Get_Member_Site = CallSite<Func<CallSite, object, object>>.Create(
            Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, Member_Name, typeof(DynamicCallSites2),
                new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
        return Get_Member_Site.Target(Get_Member_Site, Row);
    }

    #endregion Private Methods
}

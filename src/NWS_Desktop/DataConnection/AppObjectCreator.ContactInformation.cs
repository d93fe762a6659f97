/*
 * Builds a dynamic contact record for one person, using short property keys and trimming each
 * value. A key is added only when its value is present, so consumers must treat a missing key as
 * empty. A linked family member who is not the head takes the family head's address, and the
 * family name is looked up by FamilyID. Any exception is logged, and the object is returned with
 * whatever keys were set before the failure.
 */
using NWS_Desktop.Models;
using System;
using System.Dynamic;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        private static ExpandoObject CreateContactInformationObject(NWSDataObject _brilevioDataObject, Person person)
        {
            dynamic obj = new ExpandoObject();

            try
            {
                // This is the only key set unconditionally; a null person throws here, so the
                // catch returns an empty object.
                obj.pID = person.PersonID.ToString();

                //First Name
                if (!String.IsNullOrEmpty(person.FirstName))
                    obj.fN = person.FirstName.Trim();
               
                //Middle Name
                if (!String.IsNullOrEmpty(person.MiddleName))
                    obj.mN = person.MiddleName.Trim();
                
                //Last Name
                if (!String.IsNullOrEmpty(person.LastName))
                    obj.lN = person.LastName.Trim();
                
                //Suffix
                if (!String.IsNullOrEmpty(person.Suffix))
                    obj.s = person.Suffix.Trim();

                string strAddress = "";

                //Primary Address
                if (person.LinkAddressToFamily && !person.FamilyHead)
                {
                    // A linked non-head member never falls back to their own address; if the head
                    // is not found or has no address, no address key is written.
                    Person pFamilyHead = _brilevioDataObject.GetFamilyHead(person); 

                    if(pFamilyHead != null && !string.IsNullOrEmpty(pFamilyHead.Address))
                    {
                        strAddress = pFamilyHead.Address.Trim();
                    }   
                }
                else if (!String.IsNullOrEmpty(person.Address))
                {
                    strAddress = person.Address.Trim();
                }

                if (!String.IsNullOrWhiteSpace(strAddress))
                    obj.a = strAddress;

                if (!String.IsNullOrWhiteSpace(person.PhoneHome))
                    obj.h = person.PhoneHome.Trim();

                if (!String.IsNullOrWhiteSpace(person.PhoneMobile))
                    obj.m = person.PhoneMobile.Trim();

                if (!String.IsNullOrWhiteSpace(person.PhoneWork))
                    obj.w = person.PhoneWork.Trim();

                if (!String.IsNullOrWhiteSpace(person.Email))
                    obj.e = person.Email.Trim();

                //Family Head
                if (person.FamilyHead)
                    obj.fH = person.FamilyHead;

                //Family Name
                string familyName = _brilevioDataObject.FamiliesList.FirstOrDefault(a => a.ID == person.FamilyID)?.Name;
                // The key is written only when a family matches FamilyID and has a non-empty name.
                if (!String.IsNullOrEmpty(familyName))
                    obj.faN = familyName.Trim();

                return obj;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateContactInformationObject: " + ex.ToString());
                // Returning the partial object means a failure looks the same to the caller as
                // fields that were simply empty.
                return obj;
            }
        }

    }
}

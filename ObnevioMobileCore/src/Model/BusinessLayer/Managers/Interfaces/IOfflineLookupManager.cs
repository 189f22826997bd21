using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Offline;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Contract for offline lookup tables, kept per form server url and database id and reference
    /// counted across forms.
    /// </summary>
    public interface IOfflineLookupManager
    {
        /// <summary>
        /// Auto-populate lookups
        /// </summary>
        /// <param name="formServerUrl">form server url</param>
        /// <param name="form">form is trying to acccess</param>
        /// <returns>list of fieldpopulation</returns>
        List<FieldPopulation> AutoPopulate(string formServerUrl, FormDC form);

        /// <summary>
        /// Convert DateTime to unix time.
        /// </summary>
        /// <param name="time">DateTime to convert.</param>
        /// <returns>Unix time (seconds since epoch since Jan 1, 1970).</returns>
        long DateTimeToUnixTime(DateTime time);

        /// <summary>
        /// Decrements the lookup table reference.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table being decremented.</param>
        /// <param name="dbId">Database Id of the table being decremented.</param>
        void DecrementLookupTableReference(string formsServerUrl, int dbId);

        /// <summary>
        /// Decrements the lookup table reference by storing the key value pairs to the provided grouping object.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table being decremented.</param>
        /// <param name="dbIds">Database Ids of the table being decremented.</param>
        void DecrementLookupTableReference(string formsServerUrl, List<int> dbIds);

        /// <summary>
        /// Deletes all expired tables.
        /// </summary>
        void DeleteAllExpiredTables();

        /// <summary>
        /// Deletes all unused tables.
        /// </summary>
        void DeleteAllUnusedTables();

        /// <summary>
        /// Ensures all tables are encrypted.
        /// </summary>
        void EnsureAllTablesAreEncrypted();

        /// <summary>
        /// Get the lookup Rules for a particular form.
        /// </summary>
        /// <param name="formServerUrl">formserver base url</param>
        /// <param name="formId">form id</param>
        /// <returns>A list of lookup rules.</returns>
        List<LookupRuleDC> GetLookupRules(string formServerUrl, int formId);

        /// <summary>
        /// Get the Offline lookup table header from the Database.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table to get.</param>
        /// <param name="dbId">Database Id of the table to get.</param>
        /// <returns>Offline lookup table header.</returns>
        OfflineLookupTableHeader GetOfflineLookupTableHeader(string formsServerUrl, int dbId);

        /// <summary>
        /// Get the size of the tables not in use.
        /// </summary>
        /// <returns>The unused tables size.</returns>
        ulong GetUnusedTableSize();

        /// <summary>
        /// Determines whether a particular form has lookup rules.
        /// </summary>
        /// <param name="formServerUrl">formserver base url</param>
        /// <param name="formId">form id</param>
        /// <returns>Whether the form has lookup rules.</returns>
        bool HasLookupRules(string formServerUrl, int formId);

        /// <summary>
        /// Increments the lookup table reference.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table being incremented.</param>
        /// <param name="dbId">Database Id of the reference being incremented.</param>
        void IncrementLookupTableReference(string formsServerUrl, int dbId);

        /// <summary>
        /// Increments the lookup table reference by storing the key value pairs to the provided grouping object.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the tables being incremented.</param>
        /// <param name="dbIds">Database Ids of the references being incremented.</param>
        void IncrementLookupTableReference(string formsServerUrl, List<int> dbIds);

        /// <summary>
        /// Determines whether a particular lookup table is expired.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table to check.</param>
        /// <param name="dbId">database id of the lookup table to check.</param>
        /// <returns>Whether the lookup table is expired.</returns>
        bool IsLookupTableExpired(string formsServerUrl, int dbId);

        /// <summary>
        /// Lookup value from stored offline lookup tables
        /// </summary>
        /// <param name="formServerUrl">form server url</param>
        /// <param name="form">form trying to access lookup</param>
        /// <param name="lookupId">id of the lookup to look up</param>
        /// <param name="lookups">key values pairs that are lookup and values needed for lookup</param>
        /// <returns>a list of FieldPopulation to populate with</returns>
        List<FieldPopulation> Lookup(string formServerUrl, FormDC form, int lookupId, Dictionary<string, string> lookups);

        /// <summary>
        /// Lookup value from stored offline lookup tables
        /// </summary>
        /// <param name="formServerUrl">server url for form</param>
        /// <param name="form">form</param>
        /// <param name="lookupId">LookupId of lookup needed</param>
        /// <param name="data">key values pairs that are lookup and values needed for lookup in string representation</param>
        /// <returns>a list of FieldPopulation to populate with</returns>
        List<FieldPopulation> Lookup(string formServerUrl, FormDC form, int lookupId, string data);

        /// <summary>
        /// Lookup value from stored offline lookup tables
        /// </summary>
        /// <param name="formServerUrl">form server url</param>
        /// <param name="form">form</param>
        /// <param name="lookup">Lookup to perform</param>
        /// <param name="lookups">key values pairs that are lookup and values needed for lookup</param>
        /// <returns>a list of FieldPopulation to populate with</returns>
        List<FieldPopulation> Lookup(string formServerUrl, FormDC form, LookupRuleDC lookup, Dictionary<string, string> lookups);

        /// <summary>
        /// Migrate the password
        /// </summary>
        void MigratePasswords();

        /// <summary>
        /// Function to populate field that only need an array of string
        /// </summary>
        /// <param name="formServerUrl">form server url</param>
        /// <param name="form">form</param>
        /// <param name="fieldId">fieldId</param>
        /// <returns>a list of text values to populate this field</returns>
        List<string> PrePopulate(string formServerUrl, FormDC form, int fieldId);

        /// <summary>
        /// Removes the lookup table.
        /// </summary>
        /// <param name="formsServerUrl">Forms Server Url of the table to remove.</param>
        /// <param name="dbId">Database Id of the reference being removed.</param>
        void RemoveLookupTable(string formsServerUrl, int dbId);

        /// <summary>
        /// Save Lookup Rules.
        /// </summary>
        /// <param name="formServerUrl">forms server url.</param>
        /// <param name="formId">form id.</param>
        /// <param name="lookups">list of lookup rule data contract.</param>
        void SaveLookupRules(string formServerUrl, int formId, IEnumerable<LookupRuleDC> lookups);

        /// <summary>
        /// This method will take the MD5 encrypted passwords from the offline lookup tables and apply RC4 encryption.
        /// </summary>
        void UpdateAllRC4LookupTables();

        /// <summary>
        /// Update lookup tables with latest rules
        /// </summary>
        /// <param name="formId">form we are trying to update</param>
        /// <param name="resumeId">task id</param>
        /// <param name="progressAction">action that is executed when update makes progress</param>
        /// <param name="doneAction">action that is executed when done</param>
        void UpdateLookupTables(int formId, string resumeId, Action<double> progressAction, Action doneAction);

        /// <summary>
        /// Asynchronously update lookup tables
        /// </summary>
        /// <param name="formId">form id that has lookups</param>
        /// <param name="resumeId">task resume id</param>
        /// <param name="progress">progress of downloading lookup tables</param>
        /// <returns>task for updating lookup rules</returns>
        Task<bool> UpdateLookupTablesAsync(int formId, string resumeId, IProgress<double> progress = null);

        /// <summary>
        /// Upgrades password security on RC4 lookup tables.
        /// </summary>
        void UpgradePasswordSecurity();
    }
}

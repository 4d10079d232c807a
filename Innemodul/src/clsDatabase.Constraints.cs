/*
 * Turns the program's own abstract column type names into SQL column type text for Oracle, Access
 * 2003 and SQLite, and builds constraint fragments for column definitions, table definitions and
 * ALTER statements. DBTyp first picks a branch by database system and then a case by type name.
 * The three private helpers differ only in which system-specific constraint text they keep or
 * drop. All methods are static, build strings only and share no state.
 */
using System;

using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;

namespace Innemodul
{
	public partial class clsDatabase
	{
        #region SQL placement

        /// <summary>
        /// Type-name matching is exact and case-sensitive; a null or unknown name on a known system
        /// falls to the default and yields "Udefinert_Type" rather than throwing. For example
        /// ("Guid", SQLite_SQLite) returns "blob", while ("Guid", Oracle_OleDB) returns "raw(16)".
        /// </summary>
        public static string DBTyp(string OTyp, enDBSystem DBSystem)
        {
            // Stays empty when DBSystem matches none of the branches below and is not UNKNOWN, so
            // such a value returns an empty type name.
            string DatabaseFeltType = "";

            // Both Oracle access paths share one mapping, so the generated type does not depend on
            // the driver.
            if (DBSystem == enDBSystem.Oracle_OleDB || DBSystem == enDBSystem.Oracle_Oracle)
            {
                switch (OTyp)
                {
                    case "KortTekst":
                        DatabaseFeltType = "varchar2(50)";
                        break;
                    case "LangTekst":
                        DatabaseFeltType = "varchar2(255)";
                        break;
                    case "FriTekst":
                        DatabaseFeltType = "varchar2(4000)";
                        break;
                    case "LiteTall":
                        DatabaseFeltType = "number(2)";
                        break;
                    case "StortTall":
                        DatabaseFeltType = "number(10)";
                        break;
                    case "FlytTall":
                        DatabaseFeltType = "binary_double";
                        break;
                    case "Dato":
                        // Dates and Guids are stored as fixed-width binary columns of 8 and 16
                        // bytes rather than native date or identifier types.
                        DatabaseFeltType = "raw(8)";
                        break;
                    case "Guid":
                        DatabaseFeltType = "raw(16)";
                        break;
                    case "Blob":
                        DatabaseFeltType = "Blob";
                        break;
                    default:
                        DatabaseFeltType = "Udefinert_Type";
                        break;
                }
                return DatabaseFeltType;
            }

            if (DBSystem == enDBSystem.Access_2003_OleDB)
            {
                switch (OTyp)
                {
                    case "KortTekst":
                        DatabaseFeltType = "varchar(50)";
                        break;
                    case "LangTekst":
                        DatabaseFeltType = "varchar(255)";
                        break;
                    case "FriTekst":
                        DatabaseFeltType = "text";
                        break;
                    case "LiteTall":
                        DatabaseFeltType = "short";
                        break;
                    case "StortTall":
                        DatabaseFeltType = "integer";
                        break;
                    case "FlytTall":
                        DatabaseFeltType = "double";
                        break;
                    case "Dato":
                        DatabaseFeltType = "binary(8)";
                        break;
                    case "Guid":
                        DatabaseFeltType = "binary(16)";
                        break;
                    case "Blob":
                        DatabaseFeltType = "longbinary";
                        break;
                    default:
                        DatabaseFeltType = "Udefinert_Type";
                        break;
                }
                return DatabaseFeltType;
            }

            if(DBSystem == enDBSystem.SQLite_SQLite)
            {
                // SQLite reuses the Access names for text and numbers but stores dates, Guids and
                // blobs all as plain blob without a width.
                switch (OTyp)
                {
                    case "KortTekst":
                        DatabaseFeltType = "varchar(50)";
                        break;
                    case "LangTekst":
                        DatabaseFeltType = "varchar(255)";
                        break;
                    case "FriTekst":
                        DatabaseFeltType = "text";
                        break;
                    case "LiteTall":
                        DatabaseFeltType = "short";
                        break;
                    case "StortTall":
                        DatabaseFeltType = "integer";
                        break;
                    case "FlytTall":
                        DatabaseFeltType = "double";
                        break;
                    case "Dato":
                        DatabaseFeltType = "blob";
                        break;
                    case "Guid":
                        DatabaseFeltType = "blob";
                        break;
                    case "Blob":
                        DatabaseFeltType = "blob";
                        break;
                    default:
                        DatabaseFeltType = "Udefinert_Type";
                        break;
                }
                return DatabaseFeltType;
            }

            // Checked only after the three known systems, so UNKNOWN is rejected with an exception
            // while any other unmatched value returns the empty default.
            if (DBSystem == enDBSystem.UNKNOWN)
            {
                throw (new System.ArgumentException("DBSystem cannot be unknown"));
            }

            return DatabaseFeltType;
        }

        /// <summary>
        /// Oracle gets consCommon alone, while Access and SQLite also get consAccess. Each
        /// non-empty result starts with a space so it can follow a column type directly; e.g. ("NOT
        /// NULL", "DEFAULT 0", ",") for Access gives " NOT NULL DEFAULT 0,". Any other system gets
        /// an empty string, which drops end as well.
        /// </summary>
        private static string ColConstraints(enDBSystem DBSys, string consCommon, string consAccess, string end)
        {
            if (DBSys == enDBSystem.Oracle_Oracle || DBSys == enDBSystem.Oracle_OleDB)
            {
                return " " + consCommon + end;
            }
            else if (DBSys == enDBSystem.Access_2003_OleDB || DBSys == enDBSystem.SQLite_SQLite)
            {
                return " " + consCommon + " " + consAccess + end;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// pre is prepended with no added space. SQLite drops consOracleAccess; every other system,
        /// including UNKNOWN, gets consCommon and consOracleAccess joined by one space.
        /// </summary>
        private static string TabConstraints(string pre, enDBSystem DBSys, string consCommon, string consOracleAccess)
        {
            if (DBSys == enDBSystem.SQLite_SQLite)
            {
                return pre + consCommon;
            }
            else
            {
                return pre + consCommon + " " + consOracleAccess;
            }
        }

        /// <summary>
        /// For SQLite the whole fragment is empty, consCommon included, so nothing is produced for
        /// the ALTER path; other systems get both parts joined by a space.
        /// </summary>
        private static string TabAlterCons(enDBSystem DBSys, string consCommon, string consOracleAccess)
        {
            if (DBSys == enDBSystem.SQLite_SQLite)
            {
                return "";
            }
            else
            {
                return consCommon + " " + consOracleAccess;
            }
        }

        #endregion SQL placement
    }

}

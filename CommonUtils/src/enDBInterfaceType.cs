namespace CommonUtils
{
    /// <summary>
    /// The database interface a clsDataIO connection goes through (clsDataIO.DBtyp), or the one a
    /// connection string is meant for (second argument of clsDataIO.ConnectionToDB).
    /// Generic: the connection string itself says what it is (a provider, or an SQLite file).
    /// </summary>
    public enum enDBInterfaceType
    {
        Unknown,
        Generic,
        SQLite,
        OracleDB,

        // Andre skrivemåter brukt av kallerne (aliaser, samme verdier)
        Oracle = OracleDB
    }
}

namespace Innemodul {
    /// <summary>
    /// How a database connection is given: file, connection string or network port.
    /// </summary>
    public enum enDBConntype {
        File,
        ConnString,
        NetPort,

        // Tilkoblingstypene ConnectToDB og GetDBDescription (clsDatabase.Tilkobling.cs) skiller mellom;
        // hver kategori over deles i to med hver sin verdi
        Access = File,
        SQLite = 3,
        Connect = ConnString,
        ADOdotNET = 4,
        OracleDB = NetPort,
        OraOleDb = 5,

        // Navn brukt av hovedvinduet (aliaser for de samme seks verdiene)
        MDB = Access,
        ODBC = Connect,
        ADO = ADOdotNET,
        ODP = OracleDB,
        ODP_EXP = OraOleDb
    }
}

namespace Innemodul {
    /// <summary>
    /// How a database connection is given: file, connection string or network port.
    /// </summary>
    public enum enDBConntype {
        File,
        ConnString,
        NetPort
    }
}

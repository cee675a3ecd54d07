using System.Xml.Serialization;


namespace PellaZo.ORM
{
    /// <summary>
    /// Handler for the events listed in ORMEventStyle.
    /// </summary>
    public delegate void ORMEventHandler(object sender, ORMEventArgs args);

    public enum ORMEventStyle
    {
        Read, Modified,
        OpenConnection,
        CloseConnection
    }

}

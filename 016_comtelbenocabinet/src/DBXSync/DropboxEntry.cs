namespace DBXSync
{
    /// <summary>
    /// Values are set explicitly, so stored numbers keep their meaning if members are reordered.
    /// </summary>
    [System.Serializable]
    public enum EntryChangeType
    {
        // Summary:
        //     The creation of a file or folder.
        Created = 0,
        // Summary:
        //     The change of a file or folder. The types of changes include: changes to size,
        //     attributes, security settings, last write, and last access time.
        Modified = 1,
        // Summary:
        //     The deletion of a file or folder.
        Removed = 2,
    }
    /// <summary>
    /// Values are implicit: File 0, Folder 1, Deleted 2. Inserting a member renumbers every member
    /// after it.
    /// </summary>
    public enum DropboxEntryType
    {
        File,
        Folder,
        Deleted
    }
}

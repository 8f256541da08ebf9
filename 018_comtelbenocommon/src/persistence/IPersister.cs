namespace com.telbeno.common.persistence
{
    /// <summary>
    /// Every value is a string, so other types must be converted before save; load takes
    /// defaultValue so a missing name needs no prior hasKey check.
    /// </summary>
    public interface IPersister
    {
        /*!
         * Save data using name as indentifier
         *
         * \param name is used to save data into the system file
         * \param value is the acctual value saved into the file
         */
        void save(string name, string value);

        /*!
         * Load data using name as indentifier
         *
         * \param name is used to find the correct data saved into the system file
         * \param defaultValue is returned in case we don't have find the name
         */
        string load(string name, string defaultValue);

        /*!
         * Remove data using name as indentifier
         *
         * \param name is used to find the correct data saved into the system file
         */
        void remove(string name);

        /*!
         * Return true if there is a key with the name provided
         *
         * \param name is used to find the correct data saved into the system file
         */
        bool hasKey(string name);

        /*!
         * Returns a list of all keys found on the system file
         */
        string[] list();

        /*!
         * clears all the settings
         */
        void clear();
    }
}

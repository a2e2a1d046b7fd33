/*
 * Holds a character profile's title, identifier, folder path and creation time as plain settable
 * fields. The creation time starts as the moment of construction. Profiles compare by timestamp
 * only, so sorting a list puts the oldest first. Comparing against anything that is not a
 * CharacterProfile, including null, reports them as equal.
 */
using System;


namespace Beldavik.Saving
{
    [Serializable]
    public class CharacterProfile : IComparable
    {
        private string m_title;
        private string m_uniqueID;
        private string m_path;
        private DateTime m_timestamp;

        public CharacterProfile()
        {
            m_title = null;
            m_path = null;
            m_uniqueID = null;
            m_timestamp = DateTime.Now;
        }


        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        public string UniqueID
        {
            get { return m_uniqueID; }
            set { m_uniqueID = value; }
        }

        public string Path
        {
            get { return m_path; }
            set { m_path = value; }
        }

        public DateTime Timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public int CompareTo(object obj)
        {
            if (obj is CharacterProfile)
            {
                return m_timestamp.CompareTo(((CharacterProfile)obj).m_timestamp);
            }
            
            return 0;
        }

    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
    /// <summary>
    /// Describes one mail with its validity window, text and item rewards. It also holds the
    /// database paths used to store the mail and its log.
    /// </summary>
    public sealed class MailDataObject : ScriptableObject
    {
        //! @brief ID (GUID)
        public string m_sUUID;

        //! @brief (start date time)
        public long m_lSTDT;

        //! @brief (end date time)
        public long m_lEDDT;

        //! @brief Title
        public string m_sTitle;

        //! @brief Message
        public string m_sMessage;

        //! @brief Items
        public List<BASED_ITEM_DATA> m_ListOfItem;

        //! @brief Note
        public string m_sNote;


        /// <summary>
        /// The default of 0 is what applies when the asset does not set this field.
        /// </summary>
        public int m_nLimitedMin = 0;

        //! @brief Firebase database path
        public string m_sFirebaseDatabasePath = "MAIL";

        //! @brief Firebase database log path
        public string m_sFirebaseDatabaseLogPath = "LOG/MAIL";

        //! @brief User mail path format
        public string m_sUserMailPathFormat = "USERS/{0}/MAIL";



        /// <summary>
        /// Title and message are required. Each item must have either both a code and a quantity,
        /// or neither. A zero code with zero quantity passes as an empty slot. An empty or null
        /// item list is valid.
        /// </summary>
        public bool IsValidAttribute()
        {
            if (string.IsNullOrEmpty(m_sTitle))
            {
                return false;
            }
            if (string.IsNullOrEmpty(m_sMessage))
            {
                return false;
            }

            if (m_ListOfItem != null)
            {
                for (int i = m_ListOfItem.Count, j = 0; j < i; j++)
                {
                    BASED_ITEM_DATA itemData = m_ListOfItem[j];
                    if (itemData.ITEM_CODE == 0 && itemData.QTY != 0)
                    {
                        return false;
                    }
                    else if (itemData.ITEM_CODE != 0 && itemData.QTY == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

/*
 * Server error entity holding a numeric type, a message and optional data; codes outside the
 * built-in enum are kept as custom codes.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ObvoVan
{
    public class CError : CEntity
    {
        [JsonIgnore]
        public CErrorType TypeEnum { get { return m_type; } }
        public int Type
        {
            get
            {
                return m_typeCustom != -1 ? m_typeCustom : m_type != CErrorType.NONE ? (int)m_type : 0;
            }

            // Values 1 to 12 map onto CErrorType with custom code -1; any other value stores type
            // 0 and keeps itself as the custom code, e.g. 42 reads back as 42.
            set
            {
                m_type = (CErrorType)(value > -1 && value < 13 ? value : 0);
                m_typeCustom = (int)m_type == 0 ? value : -1;
            }
        }

        public string Message;
        public object Data;

        public static ICErrorParser CustomErrorParser = null;

        private CErrorType m_type = CErrorType.NONE;
        private int m_typeCustom = -1;
        
        public CError() { ServerClassName = "com.obvovan.catapult.entity.Error"; }

        public override void Destroy()
        {
            base.Destroy();

            Data = null;
        }

        public override string ToString()
        {
            string typeStr = null;

            // Shows a custom code through CustomErrorParser when one is set, e.g. "(42) " plus the
            // parsed text; otherwise the enum name.
            if ((m_type == CErrorType.NONE || m_type == 0) && m_typeCustom > -1 && CustomErrorParser != null) typeStr = "(" + m_typeCustom + ") " + CustomErrorParser.Parse(m_typeCustom);
            else typeStr = System.Convert.ToString(m_type);

            return "[CError type: " + typeStr + ", message: '" + Message + "', data: " + Data + "]";
        }

    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ObvoVan
{
    /// <summary>
    /// A message sent to or received from the server. A failed event carries a CError as its
    /// attachment.
    /// </summary>
    public class CEventDTO : CDTOBase
    {
        public bool Success;

        public string Event;
        public string Origin;

        [JsonIgnore]
        public string TargetKey; //Only used internally (not sent or received from the Server)
        [JsonIgnore]
        public string TargetClassString; //Only used internally (not sent or received from the Server)

        public object Attachment;

        public long Timestamp;

        public string RequestUID;

        public string Method;

        /// <summary>
        /// True while the attachment is still raw JSON that Validate&lt;T&gt; can convert.
        /// </summary>
        [JsonIgnore]
        public bool NeedsConverting { get { return Attachment is JArray || Attachment is JObject; } }

        /// <summary>
        /// Null when the event succeeded, or when a failed event's attachment is not a CError.
        /// </summary>
        [JsonIgnore]
        public CError Error { get { return !Success ? Attachment as CError : null; } }

        public CEventDTO() { ServerClassName = "com.obvovan.catapult.entity.event.EventDTO"; }

        /// <summary>
        /// Leaves Origin, TargetClassString and Timestamp untouched. Use Reset to clear every
        /// field.
        /// </summary>
        public override void Destroy()
        {
            TargetKey = null;

            Success = false;

            Event = null;

            Attachment = null;

            RequestUID = null;
            Method = null;
        }

        public void Reset()
        {
            Success = false;

            Event = null;

            Origin = null;
            TargetKey = null;
            TargetClassString = null;

            Attachment = null;

            Timestamp = 0;

            RequestUID = null;
            Method = null;
        }
        /// <summary>
        /// Validates that the event hasn't failed, logging the error if it has
        /// </summary>
        public bool Validate()
        {
            if (!Success)
            {
                Debug.LogError("[CEventDTO] There was a problem in the event " + Event + ": " + Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates that the event hasn't failed or that the attachment is convertible to its relative entities (e.g. event is a success but the attachment has a different type)
        /// <br>For example, if a response is supposed to be a 'Profile' object (regardless of the server class it is attached to), this method will return if that can be successfully converted and validated</br>
        /// <br>If the Attachment isn't yet parsed (i.e. is a JArray or JObject), it will be parsed to its expected object and set on the Attachment property</br>
        /// </summary>
        /// <typeparam name="T">The expected Type of the Attachment</typeparam>
        public bool Validate<T>(bool shouldLogAttachmentErrors = true, bool shouldAutoConvertIfNecessary = true)
        {
            if (!Success)
            {
                Debug.LogError("[CEventDTO] There was a problem in the event " + Event + ": " + Error);

                return false;
            }

            // Raw JSON arrays are either converted in place or only type-checked, depending on
            // shouldAutoConvertIfNecessary.
            if (Attachment is JArray)
            {
                JArray attachmentArray = (JArray)Attachment;

                if (shouldAutoConvertIfNecessary)
                {
                    // An empty array becomes an empty list of the expected type
                    if (attachmentArray.Count == 0) Attachment = new List<T>();
                    else Attachment = CConvertUtil.ConvertFromJArray(attachmentArray);
                    // If the attachment is still a JArray after conversion, the contents could not
                    // be mapped to a type.
                    if (Attachment is JArray)
                    {
                        if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't an array of " + typeof(T).GetSimpleClassname() + "");
                        return false;
                    }
                }
                else
                {
                    // Checks the type without changing Attachment. The recovered type has to equal
                    // T exactly, so a subtype fails the check.
                    System.Type jArrayMappedType = CConvertUtil.GetTypeFromJArray(attachmentArray);
                    if (jArrayMappedType == null || jArrayMappedType != typeof(T))
                    {
                        if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't an array of " + typeof(T).GetSimpleClassname() + " (recovered type: " + (jArrayMappedType != null ? jArrayMappedType.GetSimpleClassname() : null) + ")");
                        return false;
                    }
                }
                // When conversion succeeds, it returns true without checking the element type
                // against T.
                return true;
            }
            else if (Attachment is JObject)
            {
                JObject attachmentObject = (JObject)Attachment;

                if (shouldAutoConvertIfNecessary)
                {
                    // The converted result is not checked against T. Only a failure to convert is
                    // rejected.
                    Attachment = CConvertUtil.ConvertFromJObject(attachmentObject);
                    if (Attachment is JObject)
                    {
                        if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't a " + typeof(T).GetSimpleClassname() + "");
                        return false;
                    }
                }
                else
                {
                    System.Type jObjectMappedType = CConvertUtil.GetTypeFromJObject(attachmentObject);
                    if (jObjectMappedType == null || jObjectMappedType != typeof(T))
                    {
                        if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't a " + typeof(T).GetSimpleClassname() + " (recovered type: " + (jObjectMappedType != null ? jObjectMappedType.GetSimpleClassname() : null) + ")");
                        return false;
                    }
                }

                return true;
            }
            else if (Attachment is IList)
            {
                // An already deserialized list: check its first element

                IList list = (IList)Attachment;
                // Only the first element is checked. An empty list always passes, and mixed lists
                // are not detected.
                if (list.Count > 0)
                {
                    if (!(list[0] is T))
                    {
                        if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't an array of " + typeof(T).GetSimpleClassname() + "s");
                        return false;
                    }
                }
            }
            else if (!(Attachment is T))
            {
                if (shouldLogAttachmentErrors) Debug.LogError("[CEventDTO] The attachment for event " + Event + " (" + Attachment + ") isn't a " + typeof(T).GetSimpleClassname() + "");
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            return "[CEventDTO event " + Event + ", success: " + Success + ", target: " + TargetKey + " (method: " + Method + "), attachment: " + Attachment + ", requestUID: " + RequestUID + "]";
        }
    }
}

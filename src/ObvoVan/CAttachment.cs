/*
 * Wraps a data payload together with the key and class string of its target, under the server's
 * AttachmentWrapper class name; Destroy and Reset both null all three fields.
 */
namespace ObvoVan
{
    public class CAttachment : CDTOBase
    {
        public string TargetKey;
        public string TargetClassString;

        public object Data;

        public CAttachment() { ServerClassName = "com.obvovan.catapult.entity.event.utils.AttachmentWrapper"; }

        public override void Destroy()
        {
            Reset();
        }

        public void Reset()
        {
            TargetKey = null;
            TargetClassString = null;
            Data = null;
        }

        public override string ToString()
        {
            return "[CAttachment target: " + TargetKey + ", data: " + Data + "]";
        }
    }
}

/*
 * Shows the selected club's chat and keeps it current by polling. Refresh must come after Init,
 * since it reads the club from the weekend panel's manager. Update then calls FetchMessages every
 * five seconds. Only one request is out at a time, and each reply adds its bubbles and moves
 * lastChatId forward. Sending a message triggers a fetch right away.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NSGameWeekend
{
    /// <summary>
    /// Chat of the selected club. While shown, it asks the server for new messages every few
    /// seconds, from the last message it has, and adds one bubble per message.
    /// </summary>
    public class ClubChatPanel : MonoBehaviour
    {
        [SerializeField]
        public InputField msgField = null;
        [SerializeField]
        public Transform messageParent = null;
        [SerializeField]
        public GameObject chatMessage = null;

        private const float CHAT_REFRESH_SECONDS = 5f;
        private const int CHAT_MESSAGES_PER_REQUEST = 20;

        private UiWeekendPanel weekendPanel = null;
        /// <summary>
        /// Stays -1 until the first Refresh, and FetchMessages does nothing until then, so polling
        /// starts only once a club has been shown.
        /// </summary>
        private int groupId = -1;
        /// <summary>
        /// Passed with each request, and replaced by the reply's last_chat_id; it is reset to 0
        /// when the club changes.
        /// </summary>
        private int lastChatId = 0;
        /// <summary>
        /// Set while a request is out and cleared by both the success and the failure callback, so
        /// polls never overlap.
        /// </summary>
        private bool isFetching = false;
        private float timeSinceLastFetch = 0f;

        public void Init(UiWeekendPanel _weekendPanel)
        {
            this.weekendPanel = _weekendPanel;
        }

        /// <summary>
        /// Another club starts with an empty chat; the same club only fetches what is new.
        /// </summary>
        public void Refresh()
        {
            int currentGroupId = weekendPanel.manager.CurrentGroup.GroupId;
            if (currentGroupId != groupId)
            {
                groupId = currentGroupId;
                lastChatId = 0;
                // Clearing the bubbles together with lastChatId keeps two clubs' messages from
                // mixing.
                FVUtilities.DeleteAllChildren(messageParent);
            }
            FetchMessages();
        }

        public void OnSendClick()
        {
            if (!string.IsNullOrEmpty(msgField.text))
            {
                SendChatMessage(msgField.text);
                msgField.text = string.Empty;
            }
        }

        public void SendChatMessage(string message)
        {
            // Takes the group from the manager rather than groupId. Fetching on reply shows the
            // new message without waiting for the next poll.
            FVApplication.instance.m_serviceCallManager.ChatAdd(message, weekendPanel.manager.CurrentGroup.GroupId, (object response) =>
            {
                FetchMessages();
            });
        }

        private void Update()
        {
            timeSinceLastFetch += Time.deltaTime;
            // At 0.02 s frames this fires after 250 frames. While a request is out, FetchMessages
            // returns early without resetting the timer, so it is tried again every frame until
            // the request finishes.
            if (timeSinceLastFetch >= CHAT_REFRESH_SECONDS)
            {
                FetchMessages();
            }
        }

        private void FetchMessages()
        {
            if (isFetching || groupId == -1)
            {
                return;
            }

            isFetching = true;
            // Resetting here means a fetch started by Refresh or by sending also pushes the next
            // poll back by five seconds.
            timeSinceLastFetch = 0f;
            FVApplication.instance.m_serviceCallManager.ChatGet(groupId, lastChatId, CHAT_MESSAGES_PER_REQUEST, OnMessagesReceived, () =>
            {
                isFetching = false;
            });
        }

        private void OnMessagesReceived(object response)
        {
            // Cleared first, so polling goes on even if the panel is gone or the reply has the
            // wrong type.
            isFetching = false;

            ChatGetCall.ChatGetResponse chat = response as ChatGetCall.ChatGetResponse;
            // The panel may have been destroyed while the request was out.
            if (this == null || chat == null)
            {
                return;
            }

            if (chat.conversation != null)
            {
                for (int i = 0; i < chat.conversation.Length; i++)
                {
                    GameObject item = Instantiate(chatMessage);
                    item.transform.SetParent(messageParent, false);
                    item.GetComponent<ChatMessage>().Init(chat.conversation[i]);
                }
            }
            // Updated even when conversation is null.
            lastChatId = chat.last_chat_id;
        }
    }
}

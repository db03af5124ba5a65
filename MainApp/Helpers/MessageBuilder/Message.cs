using System;
using System.Collections.Generic;
using MainApp.Events;

namespace MainApp.Helpers.MessageBuilder
{
    /// <summary>
    /// A message that the app's parts send each other through MvvmLight's Messenger: an event, or a
    /// message to the user with its buttons and what they do.
    /// </summary>
    public class Message
    {
        public const string MDC_CONNECTION_FAILED = "MDC_CONNECTION_FAILED";
        public const string LOG_BUTTON = "LOG_BUTTON";
        public const string VIEW_STATUS_BUTTON = "VIEW_STATUS_BUTTON";
        public const string APPROVE_BUTTON = "APPROVE_BUTTON";

        /// <summary>
        /// Sent when the settings tab starts; its sections compare messages with it.
        /// </summary>
        public static readonly Message SettingsStarted = new Message();

        public Message()
        {
        }

        public Message(MessageEvent e)
        {
            Event = e;
        }

        public MessageEvent Event { get; }

        /// <summary>
        /// The message's id and the values that its text is formatted with.
        /// </summary>
        public string Id { get; private set; }

        public string[] Args { get; private set; }

        public List<string> Buttons { get; } = new List<string>();

        public string DefaultButton { get; private set; }

        public STPDisplay OriginalPage { get; set; }

        public Action ApprovedAction { get; set; }

        public Dictionary<string, Action> SecondaryActions { get; } = new Dictionary<string, Action>();

        public int KeepAliveTimeout { get; set; }

        public int ConnectTimeout { get; set; }

        public int RetryTimeout { get; set; }

        public int AccessControlTimeout { get; set; }

        public int MaxRetryAttempts { get; set; }

        public class MessageBuilder
        {
            private readonly Message message = new Message();

            public MessageBuilder LoadMessageBuilder(string id, params string[] args)
            {
                message.Id = id;
                message.Args = args;
                return this;
            }

            public MessageBuilder AddButton(string button, Action action = null, bool isDefault = false)
            {
                message.Buttons.Add(button);
                if (action != null)
                    message.SecondaryActions[button] = action;
                if (isDefault)
                    message.DefaultButton = button;
                return this;
            }

            public Message Build()
            {
                return message;
            }
        }
    }
}

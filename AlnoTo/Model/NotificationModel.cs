/*
 * Pairs a notification's nullable ids and flags with a Template that holds the subject text and a
 * display flag.
 */
using System;

namespace AlnoTo.Model
{
    public class NotificationModel
    {
        public NotificationModel()
        {
        }

        public Template Template { get; set; }

        public int? Id { get; set; }

        public int? TemplateId { get; set; }

        public int? StudentId { get; set; }

        /// <summary>
        /// Show and Readed are nullable, so null is a third state separate from false, and callers
        /// must handle it.
        /// </summary>
        public bool? Show { get; set; }

        public bool? Readed { get; set; }

        /// <summary>
        /// This property is not nullable, so when it is never set it holds DateTime.MinValue.
        /// </summary>
        public DateTime JobTime { get; set; }
    }

    public class Template
    {
        public Template()
        {
        }

        public int? Id { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Every new Template starts with this flag set to true unless something assigns it
        /// afterwards.
        /// </summary>
        public bool ShowTempleteNotification { get; set; } = true;
    }
}

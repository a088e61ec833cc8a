/*
 * A detailed notification with subject and message text. Its id and date are non-nullable, unlike
 * the fields of NotificationModel.
 */
using System;


namespace AlnoTo.Model
{
    public class NotificationModelDetail
    {
        public int Id { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; }
    }
}

/*
 * Holds a title and a text for one message to display.
 */
namespace BELMEZA.Scan.Models
{
    public class Message
    {
        public string Title { get; set; }
        public string Msg { get; set; }

        public Message(string title, string msg)
        {
            Title = title;
            Msg = msg;
        }

    }
}

/*
 * Flat record of id, change type text, code and info for displaying one change.
 */
namespace BELMEZA.Scan.Picking.Models
{
    public class ChangeDisplay
    {
        public int Id { get; set; }
        public string sChangeType { get; set; }
        public string Code { get; set; }
        public string Info { get; set; }
    }
}

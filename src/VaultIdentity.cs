/*
 * Row data for a status list: an id, a name, a type, and status text with its display brush, which
 * is transparent until set.
 */
using System.Windows.Media;

namespace RandomIdentityGenerator
{
    public class VaultIdentity
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string VaultStatusText { get; set; } = string.Empty;
        public Brush VaultStatusColor { get; set; } = Brushes.Transparent;
    }
}

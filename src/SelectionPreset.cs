/*
 * Pairs a preset type string, set at construction, with an RzRect area assigned later.
 */
using Contract.Common;

namespace Ixtelin.Synapse3.ElsaControls
{
    class SelectionPreset
    {
        public SelectionPreset(string type)
        {
            Type = type;
        }
        public string Type { get; set; }
        public RzRect Area { get; set; }
    }
}

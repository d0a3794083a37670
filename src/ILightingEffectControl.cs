using System.Threading.Tasks;

namespace Ixtelin.Synapse3.ElsaModel
{
    /// <summary>
    /// A quick effects control, loaded for the current device each time its panel is shown.
    /// </summary>
    public interface ILightingEffectControl
    {
        Task OnLoad();
    }
}

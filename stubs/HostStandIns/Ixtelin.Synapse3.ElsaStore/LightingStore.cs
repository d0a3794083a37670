// Stand-in for the host program's lighting store: the light pacs (advanced effects) and the
// selected one, whether advanced lighting is on, and the localized quick effect names. It keeps
// them in memory and raises its events when they change.
using Contract.LightingEffectsLib;
using Ixtelin.Synapse3.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Ixtelin.Synapse3.ElsaStore
{
    public class LightingStore
    {
        private static LightingStore _instance;

        public static LightingStore GetInstance => _instance ?? (_instance = new LightingStore());

        private LightingStore()
        {
            LoadEffects();
        }

        /// <summary>
        /// The light pacs were (re)loaded; true when they come from a load.
        /// </summary>
        public event Action<bool> LightPacsChanged;

        /// <summary>
        /// A light pac was selected; true when the service already made it active, so it is only
        /// shown and not sent back.
        /// </summary>
        public event Action<LightingEffects, bool> LightPacSelected;

        /// <summary>
        /// The light pacs the service holds; the host fills it.
        /// </summary>
        public ObservableCollection<LightingEffects> LightPacs { get; } = new ObservableCollection<LightingEffects>();
        public LightingEffects SelectedLightPac { get; private set; }
        public bool IsChromaEnabled { get; private set; }

        /// <summary>
        /// "None" and the localized name of every quick effect.
        /// </summary>
        public List<string> Effects { get; private set; } = new List<string>();

        /// <summary>
        /// Selects the light pac recorded in the settings (the first one when none is) and raises
        /// LightPacsChanged.
        /// </summary>
        public Task LoadLightPacs()
        {
            Guid selected = ApplicationSetting.GetApplicationSettingInstance().SelectedLightingPac;
            SelectedLightPac = LightPacs.FirstOrDefault(x => x.Guid == selected) ?? LightPacs.FirstOrDefault();
            LightPacsChanged?.Invoke(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Rebuilds the effect names in the current language.
        /// </summary>
        public void LoadEffects()
        {
            var effects = new List<string> { Application.Current.TryFindResource("None") as string };
            foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)))
            {
                effects.Add(UtilityFunctions.GetLocalizedValue(effectType));
            }
            Effects = effects;
        }

        /// <summary>
        /// Selects the light pac the service switched to.
        /// </summary>
        public Task SelectLightPacAsync(Guid guid, bool callSwitch, bool callModify)
        {
            SelectLightPac(guid, callSwitch, callModify);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Selects the light pac and raises LightPacSelected; callSelect says that the service has
        /// it active already. An unknown guid changes nothing.
        /// </summary>
        public void SelectLightPac(Guid guid, bool callSelect, bool callModify)
        {
            LightingEffects pac = LightPacs.FirstOrDefault(x => x.Guid == guid);
            if (pac == null)
            {
                return;
            }
            SelectedLightPac = pac;
            LightPacSelected?.Invoke(pac, callSelect);
        }

        public void ChangeOnOffAdvancedLighting(bool value)
        {
            IsChromaEnabled = value;
        }
    }
}

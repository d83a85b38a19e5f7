namespace aPlayer2.Properties {
    
    internal sealed partial class Settings {
        
        /// <summary>
        /// Mono writes a setting that was never assigned as an empty value, which reads back wrong
        /// at the next start, so every setting is assigned its own value before saving.
        /// </summary>
        public override void Save() {
            foreach (global::System.Configuration.SettingsProperty Property in this.Properties) {
                this[Property.Name] = this[Property.Name];
            }
            base.Save();
        }
    }
}

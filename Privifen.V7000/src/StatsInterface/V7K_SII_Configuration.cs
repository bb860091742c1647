/*
 * Holds four Stats Interface settings as plain settable properties; the constructor assigns their
 * defaults, and the class contains no file-reading code.
 */
using Org.Mentalis.Files;

namespace Privifen.V7000.StatsInterface
{
    /// <summary>
    /// Represents the INI file for configuring the Stats Interface.
    /// </summary>
    public class V7K_SII_Configuration
    {
        public string ComboBox1Label { get; set; }
        public string ComboBox2Label { get; set; }
        public string ComboBoxField { get; set; }
        public int RequestCommand { get; set; }

        public V7K_SII_Configuration() 
        {
            // These defaults are set once at construction, and each setter can replace them
            // afterwards.
            ComboBox1Label = "Guest:";
            ComboBox2Label = "Home:";
            ComboBoxField = "";
            RequestCommand = 801;
        }
    }
}

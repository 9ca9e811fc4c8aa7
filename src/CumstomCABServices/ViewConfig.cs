/*
 * Serializable pair of interface and implementation type names for view lookup.
 */
using System;

namespace SmartClient.CumstomCABServices {
    [Serializable]
    public class ViewConfig {
        public string InterfaceType { get; set; }
        public string ImplementType { get; set; }
    }
}

namespace ReportSummary.Properties {
    /// <summary>
    ///   ÓÃÓÚËÑË÷±¾µØ»¯×Ö·û´®µÈµÄ×ÊÔ´µÄÇ¿ÀàÐÍ×ÊÔ´Àà¡£
    /// </summary>
    // ÓÉ StronglyTypedResourceBuilder
    // ÀàÍ¨¹ýÒ»¸ö¹¤¾ßÀà×Ô¶¯Éú³É¡£Èç¹ûÒªÌí¼Ó»òÒÆ³ýÕâ¸öÀà³ÉÔ±£¬Ò»ÖÖ½â¾ö°ì·¨ÊÇ±à¼­ÄúµÄ .ResX ÎÄ¼þ£¬È»ºóÖØÐÂÔËÐÐ StringResourceTool£¬
    // ÓÉÓÚÕâÑù²ÅÄÜÅäºÏ¡£
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources { 
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   ·µ»Ø´ËÀà·½·¨Ê¹ÓÃµÄËÁ»º ResourceManager ÊµÀý¡£
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ReportSummary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   ÓÃÓÚÊ¹ÓÃ´ËÇ¿ÀàÐÍ×ÊÔ´Ïà¶ÔÓÚËùÓÐÕßÍ¨¹ý¸Ã×ÊÔ´·ÃÎÊ×ÊÔ´²éÕÒ
        ///   µ±Ç°Ïß³Ì CurrentUICulture ÊôÐÔ¡£
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}

/*
 * Data shapes for the recognition service's JSON: AIAddProductSKU pulls the single feature string
 * out of a recognition reply, and AIAddProductSKUList is the list-valued body that AiAdd and
 * AiConfirm send.
 */
using System.Collections.Generic;

namespace AiManager.CommonFile
{
    public class AiEntity
    {
        public class AIRecognizeProductSKU
        {
            public string ctg { get; set; }
            public IList<string> top5 { get; set; }
            public IList<string> feature { get; set; }
        }
        public class AIAddProductSKU
        {
            public List<string> cat;
            public List<string> sim;
            public string feature;
        }
        public class AIAddProductSKUList
        {
            public List<string> cat;
            public List<string> sim;
            public List<string> feature;
        }
        
    }

    

    
}

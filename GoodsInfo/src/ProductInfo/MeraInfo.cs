/*
 * Display model for one measure and its document; the constructor starts CodeComments as an empty
 * list, so comments can be added without a null check.
 */
using System;
using System.Collections.Generic;

namespace GoodsInfo.ProductInfo
{
    public class MeraInfo
    {
        public MeraInfo()
        {
            CodeComments = new List<string>();
        }

        public string MeraName { get; set; }
        public Guid DocumentID { get; set; }
        public List<string> CodeComments { get; set; }
        public int DocType { get; set; }
        public string DocTypeStr { get; set; }
    }
}

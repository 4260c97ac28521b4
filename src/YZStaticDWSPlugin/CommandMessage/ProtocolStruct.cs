using System.Collections.Generic;

namespace YZStaticDWSPlugin
{
    public class ProtocolStruct
    {
        public ProtocolStruct()
        { }

        public class CUpdatePreview
        {
            public class CPreviewParam
            {
                /// <summary>
                /// 预览项的key值：pluginName,connectStatus,uploadStatus,currentTime
                /// </summary>
                public string PreviewKey;
                /// <summary>
                /// 是否布局项:true：布局项，颜色为蓝色，false为key-value样式，默认为false
                /// </summary>
                public bool IsLayout = false;
                /// <summary>
                /// 预览项的value值
                /// </summary>
                public string PreviewValue;
            }
            public List<CPreviewParam> PreviewArray;
        }
    }
}

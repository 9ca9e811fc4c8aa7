/*
 * Data class whose property names match the keys of the JSON sample above, so Newtonsoft can fill
 * it by name; the public parameterless constructor lets the deserializer create it.
 */
using System;

namespace SmartClient
{
    //上传制作端文件保存时使用的Json对象
    //json =  {"Tsi":"空","Btm":"2016-02-26 19:15:01.480","Etm":"2016-02-26 19:15:01.480","Tt":2837,"Tsa":"空间","Iatf":20160123,"Tsp":12323,"Tm":10,"Tmus":123213}
    [Serializable]
    public class UploadJsonClass
    {
        public DateTime Btm { get; set; }
        public DateTime Etm { get; set; }
        public int Iatf { get; set; }
        public int Tm { get; set; }
        public int Tmus { get; set; }
        public string Tsa { get; set; }
        public string Tsi { get; set; }
        public int Tsp { get; set; }
        public int Tt { get; set; }
        public UploadJsonClass()
        {

        }
    }
}

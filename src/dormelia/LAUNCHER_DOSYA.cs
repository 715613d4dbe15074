/*
 * Describes one file by name, size, creation time and MD5 string, with content held as a string, a
 * byte array or a string list.
 */
using System;
using System.Collections.Generic;

namespace SocketAsyncServer.dormelia
{
    public class LAUNCHER_DOSYA
    {
        public string DOSYA_ADI { get; set; }
        public long DOSYA_BOYUTU { get; set; }
        public DateTime DOSYA_OLUSTURMA_TARIHI { get; set; }
        public string MD5 { get; set; }
        public string DATA { get; set; }
        public byte[] DATA2 { get; set; }
        public List<string> DATA3 { get; set; }
    }
}

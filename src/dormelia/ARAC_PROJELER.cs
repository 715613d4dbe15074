/*
 * Holds per-device project settings: a project name, integer settings for event recording, camera
 * pictures and video, and two durations.
 */
namespace SocketAsyncServer.dormelia
{
    public class ARAC_PROJELER
    {
        public string IMEI { get; set; }
        public string PROJE { get; set; }
        public int OLAY_KAYIT { get; set; }
        public int KAMERA_RESIM { get; set; }
        public int KAMERA_VIDEO { get; set; }
        public int SURE { get; set; }
        public int YENILEME_SURE { get; set; }

    }
}

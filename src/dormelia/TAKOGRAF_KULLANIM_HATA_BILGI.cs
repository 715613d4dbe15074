/*
 * Three codes: HATA_YOK is 0 and the default, HATA_VAR is 1 and TANIMSIZ is 2.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_KULLANIM_HATA_BILGI
    {
       HATA_YOK = 0,
       HATA_VAR = 1,
       TANIMSIZ = 2

    }
}

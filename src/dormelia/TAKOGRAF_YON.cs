/*
 * Three codes: ILERI is 0 and the default, GERI is 1 and TANIMSIZ is 2.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_YON
    {
        ILERI          = 0,
        GERI = 1,
        TANIMSIZ = 2

       
    }
}

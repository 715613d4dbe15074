/*
 * Three codes where VAR is 0 and so the default value, and TANIMSIZ is 2.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_HIZ_IHLALI
    {
        VAR = 0,
        YOK = 1,
        TANIMSIZ = 2

      
    }
}

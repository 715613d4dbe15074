/*
 * Three codes where NORMAL_PERFORMANS is 0 and therefore the default value, and TANIMSIZ is 2.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_PERFORMANS
    {
        NORMAL_PERFORMANS          = 0,
        PERFORMANS_ANALIZ = 1,
        TANIMSIZ = 2

       
    }
}

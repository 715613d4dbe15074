/*
 * Three codes where KART_TAKILI is 0, so default values read KART_TAKILI, and TANIMSIZ is 2.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_SURUCU_1_KART
    {
        KART_TAKILI = 0,
        KART_TAKILIDEGIL = 1,
        TANIMSIZ = 2

    }
}

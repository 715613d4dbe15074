/*
 * Same seven names and values 0 to 6 as SURUCU_1_CALISMA_DURUMU, as a separate type.
 */
namespace SocketAsyncServer.dormelia
{
    public enum SURUCU_2_CALISMA_DURUMU
    {
        RESET = 0,
        SURUCU_MEVCUT = 1,
        CALISMA = 2,
        SURUS = 3,
        HATA_OLUSTU = 4,
        OKUNAMIYOR = 5,
        TANIMSIZ = 6

    }
}

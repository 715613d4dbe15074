/*
 * Ten codes numbered 0 to 9, with NORMAL as the zero default; values 1 to 6 come in pairs for the
 * 4, 9 and 16 in their names, and TANIMSIZ is 9.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_SURUCU_1_SURUS_ANALIZI
    {
        NORMAL          = 0,
        SURUS_4_SAAT_15_DK_KALDI = 1,
        SURUS_4_SAAT_DODU = 2,
        SURUS_9_SAAT_15_DK_KALDI = 3,
        SURUSU_9_SAAT_DOLDU = 4,
        SURUS_16_SAAT_15_DK_KALDI = 5,
        SURUS_16_SAAT_DOLDU = 6,
        HATA_OLUSTU = 7,
        OKUNAMIYOR = 8,
        TANIMSIZ = 9

    }
}

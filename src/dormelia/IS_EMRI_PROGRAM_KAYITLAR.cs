/*
 * Holds two integer ids, ID and IS_EMRI_ID, and nothing else.
 */
namespace SocketAsyncServer.dormelia
{
    public class IS_EMRI_PROGRAM_KAYITLAR
    {
        public int ID { get; set; }
        public int IS_EMRI_ID { get; set; }
    }
}

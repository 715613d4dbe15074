/*
 * Three codes where ALARM_VAR is 0, so an unset field of this type reads ALARM_VAR.
 */
namespace SocketAsyncServer.dormelia
{
    public enum TAKOGRAF_ALARM
    {
        ALARM_VAR = 0,
        ALARM_YOK = 1,
        TANIMSIZ = 2

       
    }
}

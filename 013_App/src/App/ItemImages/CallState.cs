namespace App.ItemImages
{
  /// <summary>
  /// Members carry no explicit values, so their order fixes each number.
  /// </summary>
  public enum CallState
  {
    NONE,					/* None */
    RINGING,			/* Client is ringing */
    OFFHOOK,
    IDLE,					/* Client is idle */
    PING,					/* Pings Client */
    ACK,					/* Ack from the client*/
    LAST,
    VERSION,
  }
}

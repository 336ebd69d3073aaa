/*
 * Callback type that receives a game move to send.
 */
using CthulhuRealmsCore;

public delegate void SendMoveDelegate(GameMove move);

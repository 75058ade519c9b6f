/*
 * Declares a callback delegate that receives a remaining time as a long.
 */
using UnityEngine;

public delegate void CDTimingDelegate(long remainTime);

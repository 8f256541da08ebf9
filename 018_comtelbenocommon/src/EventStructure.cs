/*
 * Pairs a private integer code with a private DateTime value.
 */
using System;

public class EventStructure
{
    private int code;
    private DateTime time;
}

/*
 * Pairs an integer code with a DateTime in two private fields.
 */
using System;

public class EventStructure
{
    int code;
    DateTime time;
}

/*
 * Button input that reports no buttons. Every isPressed overload returns false, getButtonCount
 * returns zero and buttonList returns a new empty array. initialize, reset, dispose and both
 * buttonLight overloads do nothing.
 */
using com.telbeno.common.hal;
using com.telbeno.common.model;
using System;
using System.Collections.Generic;

namespace com.telbeno.common.button
{
    public class DummyErrorButtonInput : IButtonInput, HALInterface
    {
        private Dictionary<String, Boolean> buttonState = new Dictionary<String, Boolean>();
        private io.IOEventManager eventManager;

        public Type configClass
        {
            get { return typeof(Object); }
        }

        public void initialize(io.IOEventManager eventManager, object config)
        {
        }


        public bool isPressed(String name)
        {
            return false;
        }

        public bool isPressed(ButtonEnum name)
        {
            // This delegates to the string overload, so it also returns false for every enum
            // value.
            return isPressed(name.ToString());
        }

        public bool isPressed(ButtonAction name)
        {
            return false;
        }

        public void reset()
        {
        }

        public void dispose()
        {
        }

        public int getButtonCount()
        {
            return 0;
        }

        public ButtonInfo[] buttonList()
        {
            // The result is a new empty array, not null, so callers can iterate over it without a
            // null check.
            return new ButtonInfo[] { };
        }

        public void buttonLight(ButtonEnum name, bool value)
        { }

        public void buttonLight(ButtonAction action, bool value)
        {

        }
    }
}

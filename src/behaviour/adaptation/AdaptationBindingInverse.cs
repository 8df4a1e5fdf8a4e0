/*
 * Holds a property name and a value as two plain strings, each read and written through a public
 * property with no checks, so either can be null or empty. No other state is kept.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PMisuseAn.behaviour.adaptation
{
    public class AdaptationBindingInverse
    {
        //inverse
        private String property_;

        public String Property
        {
            get
            {
                return property_;
            }
            set
            {
                property_ = value;
            }
        }

        private String value_;

        public String Value
        {
            get
            {
                return value_;
            }
            set
            {
                value_ = value;
            }
        }
    }
}

/*
 * Chooses Android input type flags for an edit field from its metadata FieldType, so bound fields
 * get a numeric or a text keyboard.
 */
using Android.Text;
using Android.Views.InputMethods;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Obnevio.Mobile.Droid.Util.Converters
{
    public class AndroidTextInputConverter : MvxValueConverter<FieldType>
    {
        protected override object Convert(FieldType value, Type targetType, object parameter, CultureInfo culture)
        {
            // Date-time fields get a number keyboard that allows a decimal point but no sign.
            // Number and long fields allow a sign but no decimal point. Every other field type
            // falls back to plain text input.
            switch (value)
            {
                case FieldType.FIELD_TYPE_DATETIME:
                    {
                        return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                case FieldType.FIELD_TYPE_NUMBER:
                    {
                        return InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    }
                case FieldType.FIELD_TYPE_LONG:
                    {
                        return InputTypes.ClassNumber | InputTypes.NumberFlagSigned;
                    }
                default:
                    {
                        return InputTypes.ClassText;
                    }
            }
        }
    }
}

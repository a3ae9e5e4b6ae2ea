using Zenmevel.Universal;

    public enum BindingDisplayPurpose
    {
        /// <summary>
        /// Default zero value, meaning no display purpose.
        /// </summary>
        None,

        /// <summary>
        /// The binding shown when hovering over an ability bar item.
        /// </summary>
        AbilityBarMouseBind, // when you hover over an item, it goes over here, as an example

        SecondaryKeyboardDisplay, // this is the second support keyboard binding

    }

namespace rapidsign2
{
    //This enumeration determinen the size of the bytes transmitted or received.
    internal enum DataBits
    {
        /// <summary>
        /// Members after Five number on implicitly, so Six to Eight are 6 to 8; inserting a member
        /// would shift them.
        /// </summary>
        Five = 5,
        Six,
        Seven,
        Eight
    }
}

using System;

namespace rapidsign2
{
    //Deligate for DataReceived event.
    internal delegate void DelegateDataReceived(Object sender, UInt32 Count);
}

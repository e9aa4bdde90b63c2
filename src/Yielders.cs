using UnityEngine;
using System.Collections.Generic;

// - A static Utils class for storing and retrieving a coroutine's
//   corresponding yield instructions generically.  This allows for yield
//   instructions to be garbage collected and used repeatedly.

// - It should be noted that WaitForSeconds is able to maintain a pointer
//   to a cached yield instruction, without the need to create a new
//   instance every function call. However, for whatever reason, this
//   functionality has not yet been back-ported to the WaitForEndOfFrame
//   and WaitForFixedUpdate yield instructions.

// - Creating new instances of WaitForSeconds is incredibly slow, and if
//   a coroutine uses it in a frequently recurring function, such as within
//   Update(), garbage will be generated over time. The same is also true
//   for WaitForEndOfFrame and WaitForFixedUpdate.

public static class Yielders
{
    // - A cache of various yield instructions, used for getting a
    //   coroutine's corresponding yield instruction.
    private static Dictionary<float, WaitForSeconds> _timeInterval =
        new Dictionary<float, WaitForSeconds>(256);

    private static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    private static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

    public static WaitForEndOfFrame EndOfFrame
    {
        get { return _endOfFrame; }
    }

    public static WaitForFixedUpdate FixedUpdate
    {
        get { return _fixedUpdate; }
    }

    // - Because only a limited number of unique time intervals are likely
    //   to be used in any given project, WaitForSeconds yield instructions
    //   can be cached, preventing the generation of garbage. But, there's
    //   a caveat. Due to floating-point error, it may be necessary to round
    //   values to the nearest hundredth, or you'll quickly end up
    //   with many yield instructions being generated in the cache.
    public static WaitForSeconds Get(float seconds)
    {
        if (!_timeInterval.ContainsKey(seconds)) _timeInterval.Add(seconds, new WaitForSeconds(seconds));

        return _timeInterval[seconds];
    }
}

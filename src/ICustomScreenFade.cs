/*
 * Lets an object run its own fade-out as a coroutine, given whether the next screen is standalone.
 */
using System.Collections;

public interface ICustomScreenFade
{
    IEnumerator CustomFadeOut(bool nextIsStandalone);
}

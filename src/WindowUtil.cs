// Window helpers for the desktop player.
public class WindowUtil {
}

// Stand-in for the Twitter result type of Stan's Assets (Android Native / Mobile Social): TWResult.
public class TWResult
{
    public TWResult(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; private set; }
}

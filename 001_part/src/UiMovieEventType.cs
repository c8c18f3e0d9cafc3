/// <summary>
/// What a UiMovie reports to its interface through OnMovieEvent. EndMovie and Stopped are the same
/// events as END and STOP under the names UiMovieMain uses.
/// </summary>
public enum UiMovieEventType
{
    START,
    END,
    STOP,
    PAUSE,
    EndMovie = END,
    Stopped = STOP
}

/*
 * Models success or failure: the non-generic Result holds only an optional error, while Result<T>
 * holds either a value or a failure given as a message or exception. Failures are usually made by
 * implicit conversion from a string or Exception. Callers check IsValid before reading Value or
 * ErrorMessage, and chain steps with Map or MapAsync, which pass a failure along as a message.
 */
namespace SyriVik.Extensions.Result;

public class Result
{
    private readonly string? errormessage;
    private readonly Exception? exception;

    public bool IsValid() => errormessage is null && exception is null;

    /// <summary>
    /// For a result built from an exception this returns null, because only the message field is
    /// read; Handle reports exception.Message instead.
    /// </summary>
    public string? ErrorMessage => IsValid() ? throw new InvalidOperationException("Result is valid. Use IsValid before accessing the error message.") : errormessage;

    private Result() { }

    private Result(string message) => errormessage = message;

    private Result(Exception exception) => this.exception = exception;

    public void Handle(Action onOk, Action<string> onFail)
    {
        if (IsValid()) { onOk(); return; }
        if (errormessage is not null) { onFail(errormessage); return; }
        if (exception is not null) { onFail(exception.Message); return; }
    }

    public static Result<T> Create<T>(T value) where T : class => Result<T>.Create(value);

    public static implicit operator Result(string message) => new(message);

    public static implicit operator Result(Exception exception) => new(exception);
}

public class Result<T> where T : class
{
    private readonly T? value;
    private readonly string? errormessage;
    private readonly Exception? exception;

    /// <summary>
    /// Validity depends on the value alone, so a result built with a null value is invalid yet
    /// holds no error: Handle then calls neither callback, and Map throws.
    /// </summary>
    public bool IsValid => value is not null;

    public string? ErrorMessage => IsValid ? throw new InvalidOperationException("Result is valid. Use IsValid before accessing the error message.") : errormessage;

    public T? Value => IsValid is false ? 
        throw new InvalidOperationException("Result is not valid. Use IsValid before accessing the value.") : value;

    public Result(T value) => this.value = value;

    private Result(string message) => errormessage = message;

    private Result(Exception exception) => this.exception = exception;

    public void Handle(Action<T> onOk, Action<string> onFail)
    {
        if (IsValid) { onOk(value!); return; }
        if (errormessage is not null) { onFail(errormessage); return; }
        if (exception is not null) { onFail(exception.Message); return; }
    }

    /// <summary>
    /// Rewraps the failure for another value type. An exception is reduced to its Message, so the
    /// Exception object itself does not reach the new result.
    /// </summary>
    private Result<R> MapError<R>() where R : class
    {
        if (errormessage is not null) return new Result<R>(errormessage);
        if (exception is not null) return new Result<R>(exception.Message);
        throw new InvalidOperationException("Result is not valid. Use IsValid before accessing the value.");
    }

    public Result<R> Map<R>(Func<T, Result<R>> onOk) where R : class
        => IsValid ? onOk(value!) : MapError<R>();

    public async Task<Result<R>> MapAsync<R>(Func<T, Task<Result<R>>> onOk) where R : class
        => IsValid ? await onOk(value!) : MapError<R>();

    /// <summary>
    /// Unlike Map, a failure is not passed along: onFail is returned as given and the error is
    /// dropped.
    /// </summary>
    public R? MapTo<R>(Func<T, R> onOk, R? onFail) => IsValid ? onOk(value!) : onFail;

    public static implicit operator Result<T>(T value) => new(value);

    public static implicit operator Result<T>(string message) => new(message);

    public static implicit operator Result<T>(Exception exception) => new(exception);

    public static Result<T> Create(T value) => new(value);
}

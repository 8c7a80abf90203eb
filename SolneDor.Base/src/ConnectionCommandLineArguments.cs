/*
 * Reads connection settings from command-line tokens and writes them back out: host, port, user,
 * two passwords each with a protected variant, and two directory-login switches. ParseArguments
 * fills the properties through the base parsing helpers. Create appends each setting only when its
 * validity check passes. Host must be non-empty, user and passwords non-whitespace, and the port
 * must pass IsValidPort. The two login flags count as valid only after their setters have run, so
 * settings that were never parsed or assigned are left out of the output.
 */
using System.Linq;
using System.Text;

namespace SolneDor.Base
{
  /// <summary>
  /// T is the concrete derived type itself, as the self-referencing constraint requires.
  /// </summary>
  public class ConnectionCommandLineArguments<T> : BaseCommandLineArguments<T>
    where T : ConnectionCommandLineArguments<T>, new()
  {
    /// <summary>
    /// Value-carrying keys include the trailing colon, so the value follows directly in the same
    /// token.
    /// </summary>
    private const string ARGUMENT_HOST = "host:";
    private const string ARGUMENT_PORT = "port:";
    private const string ARGUMENT_USER = "user:";
    private const string ARGUMENT_PASSWORD = "pass:";
    private const string ARGUMENT_PASSWORD_PROTECTED = "pp:";
    private const string ARGUMENT_PASSWORD2 = "pass2:";
    private const string ARGUMENT_PASSWORD_PROTECTED2 = "pp2:";
    private const string ARGUMENT_ACTIVE_DIRECTORY_LOGIN = "adlogin:";
    /// <summary>
    /// Unlike the other keys this one has no colon; it is a bare switch that carries no value.
    /// </summary>
    private const string ARGUMENT_AUTOMATIC_ACTIVE_DIRECTORY_LOGIN = "autoadlogin";
    private bool _activeDirectoryLogin;
    private bool _autoActiveDirectoryLogin;

    public string Host { get; set; }

    public bool IsHostValid
    {
      get { return !string.IsNullOrEmpty(Host); }
    }

    public int Port { get; set; } = -1;

    public bool IsPortValid { get { return Port.IsValidPort(); } }

    public string User { get; set; }

    public bool IsUserValid
    {
      get { return !string.IsNullOrWhiteSpace(User); }
    }

    public string Password { get; set; }

    public bool IsPasswordValid
    {
      get { return !string.IsNullOrWhiteSpace(Password); }
    }

    public string PasswordProtected { get; set; }

    public bool IsPasswordProtectedValid
    {
      get { return !string.IsNullOrWhiteSpace(PasswordProtected); }
    }

    public string Password2 { get; set; }

    public bool IsPassword2Valid
    {
      get { return !string.IsNullOrWhiteSpace(Password2); }
    }

    public string PasswordProtected2 { get; set; }

    public bool IsPasswordProtected2Valid
    {
      get { return !string.IsNullOrWhiteSpace(PasswordProtected2); }
    }

    public bool ActiveDirectoryLogin
    {
      get { return _activeDirectoryLogin; }
      set
      {
        _activeDirectoryLogin = value;
        // Any assignment, false included, marks the flag valid, so Create will then write it out.
        IsAdLoginValid = true;
      }
    }

    public bool IsAdLoginValid { get; private set; }

    /// <summary>
    /// Setting this marks it valid; Create emits the bare switch only when the value is true.
    /// </summary>
    public bool AutoActiveDirectoryLogin
    {
      get { return _autoActiveDirectoryLogin; }
      set
      {
        _autoActiveDirectoryLogin = value;
        IsAutoAdLoginValid = true;
      }
    }
    public bool IsAutoAdLoginValid { get; private set; }

    protected override void ParseArguments(string[] arguments)
    {
      Host = ParseString(arguments, ARGUMENT_HOST);

      // The port is parsed separately from the host; validity is judged later by IsPortValid, not
      // here.
      Port = ParseInt(arguments, ARGUMENT_PORT);

      User = ParseString(arguments, ARGUMENT_USER);

      Password = ParseString(arguments, ARGUMENT_PASSWORD);
      // The protected text must be read before the next line, because the plain Password parsed
      // just above is handed to ParseStringProtected and replaced by what it returns.
      PasswordProtected = ParseString(arguments, ARGUMENT_PASSWORD_PROTECTED);
      Password = ParseStringProtected(arguments, ARGUMENT_PASSWORD_PROTECTED, Password);

      Password2 = ParseString(arguments, ARGUMENT_PASSWORD2);
      PasswordProtected2 = ParseString(arguments, ARGUMENT_PASSWORD_PROTECTED2);
      Password2 = ParseStringProtected(arguments, ARGUMENT_PASSWORD_PROTECTED2, Password2);

      bool activeDirectoryLogin;
      // The flag is assigned only when a parsable value is found, so a missing or unparsable
      // adlogin leaves IsAdLoginValid untouched.
      if (TryParseBool(arguments, ARGUMENT_ACTIVE_DIRECTORY_LOGIN, out activeDirectoryLogin))
        ActiveDirectoryLogin = activeDirectoryLogin;

      // Matches only a whole token, ignoring case, so "AutoADLogin" counts but "autoadlogin:1"
      // does not; this can switch the flag on but never off.
      if (arguments.Any(a => a.Equals(ARGUMENT_AUTOMATIC_ACTIVE_DIRECTORY_LOGIN, System.StringComparison.OrdinalIgnoreCase)))
        AutoActiveDirectoryLogin = true;
    }

    protected override void Create(StringBuilder builder)
    {
      AppendToCreate(builder, IsHostValid, ARGUMENT_HOST, Host);

      AppendToCreate(builder, IsPortValid, ARGUMENT_PORT, Port);

      AppendToCreate(builder, IsAdLoginValid, ARGUMENT_ACTIVE_DIRECTORY_LOGIN, ActiveDirectoryLogin);

      // The switch is passed with a null value because it takes none, and it is written only when
      // it is both valid and true.
      AppendToCreate(builder, IsAutoAdLoginValid && AutoActiveDirectoryLogin, ARGUMENT_AUTOMATIC_ACTIVE_DIRECTORY_LOGIN, null);

      AppendToCreate(builder, IsUserValid, ARGUMENT_USER, User);

      // A plain password is written only when no protected one is set, since the protected one takes over.
      AppendToCreate(builder, IsPasswordValid && !IsPasswordProtectedValid, ARGUMENT_PASSWORD, Password);

      AppendToCreate(builder, IsPasswordProtectedValid, ARGUMENT_PASSWORD_PROTECTED, PasswordProtected);

      // The second password pair follows the same precedence: a valid pp2 suppresses pass2.
      AppendToCreate(builder, IsPassword2Valid && !IsPasswordProtected2Valid, ARGUMENT_PASSWORD2, Password2);

      AppendToCreate(builder, IsPasswordProtected2Valid, ARGUMENT_PASSWORD_PROTECTED2, PasswordProtected2);
    }
  }
}

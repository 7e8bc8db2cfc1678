using CalnoVia.Properties;
using CalnoVia.Utility;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls;

/// <summary>
/// Holds one shared instance, set by CreateInstance, behind the static ShowMsg helpers; the
/// instance methods can also be called directly on the returned object.
/// </summary>
public sealed class Messenger
{
  private const string kNullInstance = "Call Messenger.CreateInstance before using Messenger methods";

  private const string kKeyButtonOK = "ui.button-ok";
  private const string kKeyButtonCancel = "ui.button-cancel";
  private const string kKeyButtonYes = "ui.button-yes";
  private const string kKeyButtonNo = "ui.button-no";
  private const string kKeyButtonRetry = "ui.button-retry";
  private const string kKeyButtonHelp = "ui.button-help";

  /// <summary>
  /// A single logger shared by all instances; each shown message and the button the user picked are
  /// written to it.
  /// </summary>
  private static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod()!);

  /// <summary>
  /// Replaced on each CreateInstance call, so the most recent owner form and properties context are
  /// the ones used by the static helpers.
  /// </summary>
  private static Messenger? instance = null;

  /// <summary>
  /// Gets or sets a string used to show the program name in the message
  /// dialog.
  /// </summary>
  public static string ProgramName { get; set; } = string.Empty;

  #region Message Severity enum

  /// <summary>
  /// Chooses the icon, the title suffix and the log level of a dialog; None gives no icon, an empty
  /// title suffix and no severity log entry.
  /// </summary>
  public enum MessageSeverity
  {
    None,
    Info,
    Warn,
    Error
  }

  #endregion

  #region Dictionary of MessageSeverity code names

  /// <summary>
  /// Filled once in the constructor from the properties context; the title lookup in ShowMessage
  /// assumes every enum value has an entry.
  /// </summary>
  private readonly Dictionary<MessageSeverity, string> _severityCodeNames;

  #endregion

  #region ShowMsg static methods

  /// <summary>
  /// Displays a message window (based on the given severity level) having the
  /// (optional) button configuration specified.
  /// </summary>
  /// <param name="severity">The message severity level.</param>
  /// <param name="message">The message to display.</param>
  /// <param name="buttons">The button configuration to apply.</param>
  /// <param name="HelpPageKey">Help page to use for help-enabled dialogs</param>
  /// <returns>The DialogResult.</returns>
  /// <exception cref="System.InvalidOperationException">If CreateInstance has not been called.</exception>
  public static DialogResult ShowMsg(MessageSeverity severity, string message, MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                                              string HelpPageKey = "")
  {
    // Only this overload checks the instance; the call would otherwise fail with a
    // NullReferenceException and no hint about the required setup.
    if (instance == null)
    {
      throw new System.InvalidOperationException(kNullInstance);
    }
    return instance.ShowMessage(severity, message, buttons, HelpPageKey);
  }

  /// <summary>
  /// Displays a message window (based on the given severity level) having the
  /// (optional) button configuration specified
  /// </summary>
  /// <param name="owner">The owner form</param>
  /// <param name="severity">The message severity level.</param>
  /// <param name="message">The message to display.</param>
  /// <param name="buttons">The button configuration to apply.</param>
  /// <param name="HelpPageKey">Help page to use for help-enabled dialogs</param>
  /// <returns>The DialogResult.</returns>
  public static DialogResult ShowMsg(Form owner, MessageSeverity severity, string message, MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                                                           string HelpPageKey = "")
  {
    return instance!.ShowMessage(owner, severity, message, buttons, HelpPageKey);
  }

  /// <summary>
  /// Shows a message window (based on the severity of the given MessageBoxIcon) having the
  /// (optional) button configuration specified
  /// </summary>
  /// <param name="icon">The icon to display.</param>
  /// <param name="message">The message to display.</param>
  /// <param name="buttons">The button configuration to apply.</param>
  /// <param name="HelpPageKey">Help page to use for help-enabled dialogs</param>
  /// <returns>The DialogResult.</returns>
  public static DialogResult ShowMsg(MessageBoxIcon icon, string message, MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                                          string HelpPageKey = "")
  {
    return instance!.ShowMessage(icon, message, buttons, HelpPageKey);
  }

  /// <summary>
  /// Shows a message window (based on the severity of the given MessageBoxIcon) having the
  /// (optional) button configuration specified
  /// </summary>
  /// <param name="owner">The owner form</param>
  /// <param name="icon">The icon to display.</param>
  /// <param name="message">The message to display.</param>
  /// <param name="buttons">The button configuration to apply.</param>
  /// <param name="HelpPageKey">Help page to use for help-enabled dialogs</param>
  /// <returns>The DialogResult.</returns>
  public static DialogResult ShowMsg(Form owner, MessageBoxIcon icon, string message, MessageBoxButtons buttons = MessageBoxButtons.OK,
                                                                                      string HelpPageKey = "")
  {
    return instance!.ShowMessage(owner, icon, message, buttons, HelpPageKey);
  }

  /// <summary>
  /// Shows a message using the format specified
  /// </summary>
  /// <param name="icon">The message icon</param>
  /// <param name="buttons">The button configuration to apply</param>
  /// <param name="key">The key to lookup the message in a resource file or a pre-defined string dictionary</param>
  /// <param name="args">The args used to expand the message format</param>
  /// <returns>The DialogResult.</returns>
  public static DialogResult ShowMsgFormat(MessageBoxIcon icon, MessageBoxButtons buttons, string key, params object[] args)
  {
    // If the key has no definition, the key itself becomes the format string, so a key containing
    // braces can make string.Format throw.
    var message = string.Format(instance!.GetMessageByKey(key), args);
    return instance.ShowMessage(icon, message, buttons);
  }

  #endregion

  #region CreateInstance

  /// <summary>
  /// Creates a static instance
  /// </summary>
  /// <param name="owner">The owner form for the message dialog</param>
  /// <param name="propertiesContext">The calling application's properties context.</param>
  /// <returns>The Messenger instance</returns>
  public static Messenger CreateInstance(Form owner, PropertiesContext propertiesContext)
  {
    // Calling this again creates a new Messenger and rereads the severity names, so it also
    // refreshes them after the properties context changes.
    instance = new Messenger(owner, propertiesContext);
    return instance;
  }

  #endregion

  #region Constructor

  private readonly Form _owner;
  private readonly PropertiesContext _pc;

  /// <summary>
  /// Constructs a Messenger with a properties file for UI messages.
  /// </summary>
  /// <param name="owner">The application owner form.</param>
  /// <param name="propertiesContext">The calling application's properties context.</param>
  private Messenger(Form owner, PropertiesContext propertiesContext)
  {
    // Keeps a name the caller set before construction; an unset or empty name falls back to the
    // AppDomain friendly name, usually the executable file name.
    if (string.IsNullOrEmpty(ProgramName))
    {
      ProgramName = System.AppDomain.CurrentDomain.FriendlyName;
    }
    _owner = owner;
    _pc = propertiesContext;
    // Severity names are looked up once here, so a language change after construction does not
    // alter dialog titles until a new instance is created.
    _severityCodeNames = new Dictionary<MessageSeverity, string>()
    {
      {MessageSeverity.None,  string.Empty},
      {MessageSeverity.Info,  propertiesContext.GetName("ui.severity-code-info")},
      {MessageSeverity.Warn,  propertiesContext.GetName("ui.severity-code-warn")},
      {MessageSeverity.Error, propertiesContext.GetName("ui.severity-code-error")},
    };
  }

  #endregion

  #region Show methods

  /// <summary>
  /// Shows a message using the severity and message text for the given message key
  /// </summary>
  /// <param name="severity">The message severity</param>
  /// <param name="key">The key to lookup the severity in a resource file or a pre-defined string dictionary</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult Show(MessageSeverity severity, string key)
  {
    // Uses an empty help key, which leaves the help button hidden.
    return Show(severity, MessageBoxButtons.OK, string.Empty, key);
  }

  /// <summary>
  /// Shows a message by adding the message severity text to the message text for the
  /// given message key
  /// </summary>
  /// <param name="severity">The message severity.</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog.</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  /// <param name="key">The key to lookup the message in a resource file or a pre-defined string dictionary</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult Show(MessageSeverity severity, MessageBoxButtons buttons, string helpPageKey, string key)
  {
    var message = GetMessageByKey(key);
    return ShowMessage(severity, message, buttons, helpPageKey);
  }

  /// <summary>
  /// Shows a message by adding the message severity text to the message text for the
  /// given message key
  /// </summary>
  /// <param name="severity">The message severity</param>
  /// <param name="key">The message key</param>
  /// <param name="args">An array of arguments used to expand the message format</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowFormat(MessageSeverity severity, string key, params object[] args)
  {
    return ShowFormat(severity, MessageBoxButtons.OK, key, args);
  }

  /// <summary>
  /// Shows a message by adding the message severity text to the message text for the
  /// given message key
  /// </summary>
  /// <param name="severity">The message severity</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog</param>
  /// <param name="key">The key to lookup the message in a resource file or a pre-defined string dictionary</param>
  /// <param name="args">An array of arguments used to expand the message format</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowFormat(MessageSeverity severity, MessageBoxButtons buttons, string key, params object[] args)
  {
    // Arguments are inserted after the lookup, so the resource text is the format string, for
    // example "File {0} not found" with args "a.txt".
    var message = string.Format(GetMessageByKey(key), args);
    return ShowMessage(severity, message, buttons, string.Empty);
  }

  /// <summary>
  /// Shows a message box of a given severity.
  /// </summary>
  /// <param name="severity">The message severity</param>
  /// <param name="message">The message text</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowMessage(MessageSeverity severity, string message, MessageBoxButtons buttons = MessageBoxButtons.OK, 
                                                                             string helpPageKey = "")
  {
    return ShowMessage(_owner, severity, message, buttons, helpPageKey);
  }

  /// <summary>
  /// Shows a message using the format specified
  /// </summary>
  /// <param name="owner">The owner form for the message dialog</param>
  /// <param name="severity">The message severity.</param>
  /// <param name="key">The message key</param>
  /// <param name="args">An array of arguments used to expand the message format</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowFormat(Form owner, MessageSeverity severity, string key, params object[] args)
  {
    var message = string.Format(GetMessageByKey(key), args);
    return ShowMessage(owner, severity, message, MessageBoxButtons.OK, string.Empty);
  }

  /// <summary>
  /// Shows a message box of a given severity.
  /// </summary>
  /// <param name="owner">The owner form for the message dialog</param>
  /// <param name="severity">The message severity</param>
  /// <param name="message">The message text</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowMessage(Form owner, MessageSeverity severity, string message, MessageBoxButtons buttons = MessageBoxButtons.OK, 
                                                                                       string helpPageKey = "")
  {
    // The message is logged before the dialog opens, so it is recorded even if showing the dialog
    // fails.
    LogMessage(severity, message);
    var dialogResult = DialogResult.None;
    // The form is disposed right after ShowDialog returns, so it must not be reused after this
    // block.
    using (var formMessage = new FormMessage())
    {
      formMessage.MessageIcon = GetIcon(severity);
      SetButtons(formMessage, buttons, helpPageKey);                                        
      // The title is the program name and the localized severity name joined by a space; None
      // leaves only a trailing space after the name.
      formMessage.Text = ProgramName + " " + _severityCodeNames[severity];
      formMessage.Message = message;
      dialogResult = formMessage.ShowDialog(owner);
      // Logs the button the user picked, which pairs with the message logged earlier.
      log.Info(@"Dialog Result = {0}", dialogResult);
    }
    return dialogResult;
  }

  /// <summary>
  /// Shows a message box with no message severity.
  /// </summary>
  /// <param name="icon">The message box icon</param>
  /// <param name="message">The message text</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowMessage(MessageBoxIcon icon, string message, MessageBoxButtons buttons = MessageBoxButtons.OK, 
                                                                        string helpPageKey = "")
  {
    return ShowMessage(_owner, icon, message, buttons, helpPageKey);
  }

  /// <summary>
  /// Shows a message box with no message severity.
  /// </summary>
  /// <param name="owner">The owner form for the message dialog</param>
  /// <param name="icon">The message box icon</param>
  /// <param name="message">The message text</param>
  /// <param name="buttons">The MessageBoxButtons to show on the dialog</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  /// <returns>The DialogResult.</returns>
  public DialogResult ShowMessage(Form owner, MessageBoxIcon icon, string message, MessageBoxButtons buttons = MessageBoxButtons.OK, 
                                                                                   string helpPageKey = "")
  {
    // This overload has no severity, so the message is always logged at Info level whatever icon
    // is shown.
    log.Info(message);
    var dialogResult = DialogResult.None;
    using (var formMessage = new FormMessage())
    {
      formMessage.MessageIcon = icon;
      SetButtons(formMessage, buttons, helpPageKey);                                        
      // Without a severity, the title is only the program name.
      formMessage.Text = ProgramName;
      formMessage.Message = message;
      dialogResult = formMessage.ShowDialog(owner);
      log.Info(@"Dialog Result = {0}", dialogResult);
    }
    return dialogResult;
  }

  /// <summary>
  /// Helper method to set the number of buttons for the user to click.
  /// </summary>
  /// <param name="formMessage">The message form.</param>
  /// <param name="buttons">The buttons depicted on the message.</param>
  /// <param name="helpPageKey">Key to the help properties</param>
  private void SetButtons(FormMessage formMessage, MessageBoxButtons buttons, string helpPageKey)
  {
    // Button1 is always the affirmative choice and later buttons follow it in order; a
    // MessageBoxButtons value not listed here sets no buttons.
    switch (buttons)
    {
      case MessageBoxButtons.OK:
      case MessageBoxButtons.OKCancel:
        formMessage.Button1Result = DialogResult.OK;
        formMessage.Button1Text = _pc.GetName(kKeyButtonOK);
        if (buttons == MessageBoxButtons.OKCancel)
        {
          formMessage.Button2Result = DialogResult.Cancel;
          formMessage.Button2Text = _pc.GetName(kKeyButtonCancel);
        }
        break;
      case MessageBoxButtons.YesNo:
      case MessageBoxButtons.YesNoCancel:
        formMessage.Button1Result = DialogResult.Yes;
        formMessage.Button1Text = _pc.GetName(kKeyButtonYes);
        formMessage.Button2Result = DialogResult.No;
        formMessage.Button2Text = _pc.GetName(kKeyButtonNo);
        if (buttons == MessageBoxButtons.YesNoCancel)
        {
          formMessage.Button3Result = DialogResult.Cancel;
          formMessage.Button3Text = _pc.GetName(kKeyButtonCancel);
        }
        break;
      case MessageBoxButtons.RetryCancel:
        formMessage.Button1Result = DialogResult.Retry;
        formMessage.Button1Text = _pc.GetName(kKeyButtonRetry);
        if (buttons == MessageBoxButtons.RetryCancel)
        {
          formMessage.Button2Result = DialogResult.Cancel;
          formMessage.Button2Text = _pc.GetName(kKeyButtonCancel);
        }
        break;
    }

    // The help button appears only when a help key is given; its caption is localized and the key
    // is passed on to the form.
    if (!string.IsNullOrEmpty(helpPageKey))
    {
      formMessage.ButtonHelpText = _pc.GetName(kKeyButtonHelp);
      formMessage.ButtonHelpKey = helpPageKey;
    }
  }

  #endregion
  
  #region Helper methods used by ShowMessage methods

  /// <summary>
  /// None is not logged here because it has no matching log level.
  /// </summary>
  private static void LogMessage(MessageSeverity severity, string message)
  {
    switch (severity)
    {
      case MessageSeverity.Info:
        log.Info(message);
        break;
      case MessageSeverity.Warn:
        log.Warn(message);
        break;
      case MessageSeverity.Error:
        log.Error(message);
        break;
    }
  }

  /// <summary>
  /// Maps each severity to the standard MessageBox icon; values not handled map to no icon.
  /// </summary>
  private static MessageBoxIcon GetIcon(MessageSeverity severity)
  {
    MessageBoxIcon icon;
    switch (severity)
    {
      case MessageSeverity.Info:
        icon = MessageBoxIcon.Information;
        break;
      case MessageSeverity.Warn:
        icon = MessageBoxIcon.Warning;
        break;
      case MessageSeverity.Error:
        icon = MessageBoxIcon.Error;
        break;
      default:
        icon = MessageBoxIcon.None;
        break;
    }
    return icon;
  }

  /// <summary>
  /// Never throws: a missing or failing lookup is logged and the key itself is returned, so the raw
  /// key is shown to the user instead of a crash.
  /// </summary>
  private string GetMessageByKey(string key)
  {
    var message = key;  // Message defaults to given key
    try
    {
      // The dictionary indexer throws for a missing key, which the catch below turns into the
      // fallback.
      message = _pc.Definitions[key].Name;
    }
    catch (System.Exception ex)
    {
      log.Error(@"Error getting message for key '" + key + @"': " + ex.Message);
    }
    return message;
  }

  #endregion
}

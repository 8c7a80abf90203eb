namespace SolneDor.BusinessLogic
{
  using SolneDor.Base;

  /// <summary>
  /// Holds a set of granted or prohibited rights for one user. The out flag on SetAll, Grant and
  /// Prohibit reports a change from "all rights prohibited", because with every right prohibited
  /// the server sends only empty operator info and the functions cannot be used; callers should
  /// refresh on true.
  /// </summary>
  public interface RightHandler
  {
    /// <summary>
    /// Returns the number of all given rights of this object.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Receives all rights from the other user type. Takes the false state if one is false.
    /// </summary>
    /// <param name="other">RightHandler that contains the data to add.</param>
    void Combine(RightHandler other);

    /// <summary>
    /// Replaces all given rights of "this" object with the rights of the other object.
    /// </summary>
    /// <param name="other">The other rights.</param>
    /// <param name="authorizationChanged">Will be set to true, if all rights were prohibited before. If all rights are prohibited, the server can only send empty operator info, which makes the functionality unusable. </param>
    void SetAll(RightHandler other, out bool authorizationChanged);

    /// <summary>
    /// Grants a user a given right.
    /// </summary>
    /// <param name="type">UserRight.</param>
    void Grant(RightType type);

    /// <summary>
    /// Grants a user a given right.
    /// </summary>
    /// <param name="type">UserRight.</param>
    /// <param name="authorizationChanged">
    /// Will be set to true, if all rights were prohibited before.
    /// If all rights are prohibited, the server can only send empty operator info, which makes the functionality unusable.
    /// </param>
    void Grant(RightType type, out bool authorizationChanged);

    /// <summary>
    /// Prohibits a user a given right.
    /// </summary>
    /// <param name="type">UserRight.</param>
    void Prohibit(RightType type);

    /// <summary>
    /// Prohibits a user a given right.
    /// </summary>
    /// <param name="type">UserRight.</param>
    /// <param name="authorizationChanged">
    /// Will be set to true, if all rights were prohibited before.
    /// If all rights are prohibited, the server can only send empty operator info, which makes the functionality unusable.
    /// </param>
    void Prohibit(RightType type, out bool authorizationChanged);

    /// <summary>
    /// Returns if a given right of a given type is granted.
    /// </summary>
    /// <param name="rightType">The right.</param>
    /// <returns>true if user has given right.</returns>
    bool HasRight(RightType rightType);
  }
}

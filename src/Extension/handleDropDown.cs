namespace SOLNOTEC.SDK.Extension;

/// <summary>Drop Down Handle Method</summary>
/// <param name="selected">Selected Text</param>
public delegate string handleDropDown(string selected);

/// <summary>
/// An empty class with only a parameterless constructor.
/// </summary>
public class TestClass {

	public TestClass()
	{
	}
}

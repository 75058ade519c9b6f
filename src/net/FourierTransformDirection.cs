/// <summary>
/// Direction of a Fourier transform as a sign: forward is 1, backward is -1.
/// </summary>
public enum FourierDirection
{
	Forward = 1,
	Backward = -1
}

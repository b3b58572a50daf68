/// <summary>
/// Eleven curve shapes: easing polynomials, sine, triangle, square waves, and Perlin.
/// </summary>
public enum FunctionType {
	Sine = 0,
	Linear = 1,
	QuadraticIn = 2,
	QuadraticOut = 3,
	QuadraticInOut = 4,
	CubicIn = 5,
	CubicOut = 6,
	CubicInOut = 7,
	Triangle = 8,
	Square = 9,
	Perlin = 10,
}

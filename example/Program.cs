/*
 * Calls Module1 helpers once each on fixed inputs and prints the results: key packing, a colour
 * blend, a colour's HSL values and their conversion back, a file type looked up by index, and a
 * punctuation test.
 */
using System;

internal static unsafe class Program
{
    private static void Main() {
        Console.WriteLine($"key 0x1234 pressed 3 times packs to 0x{Module1.PackKeyCode(0x1234, 3):X8}");
        Console.WriteLine($"red 200 blended 1 of 4 with red 100 gives red {Module1.BlendColors(200u, 100u, 1u, 4u)}");

        double hue, saturation, lightness;
        Module1.ColorToHsl(0x3366CCu, &hue, &saturation, &lightness);
        Console.WriteLine($"0x3366CC is hue {hue:F3}, saturation {saturation:F3}, lightness {lightness:F3}, and back 0x{Module1.HslToColor(hue, saturation, lightness):X6}");

        uint extraFlags;
        Console.WriteLine($"file type at index 2 of mask 37: {Module1.GetTypeByIndex(37, 2u, &extraFlags)}");

        // fixed pins the string so that its first character can be passed as a char pointer.
        fixed (char* text = "、") {
            Console.WriteLine($"'、' closes a phrase: {Module1.IsClosingPunctuation(text) == 1}");
        }
    }
}

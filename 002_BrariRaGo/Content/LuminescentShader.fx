// LuminescentShader: the glowing scoring cursor ring, drawn in flat white.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

float4x4 World;
float4x4 View;
float4x4 Projection;

float4 LuminescentVS(float4 position : POSITION0) : POSITION0
{
    return mul(mul(mul(position, World), View), Projection);
}

float4 LuminescentPS() : COLOR0
{
    return float4(1, 1, 1, 1);
}

technique Luminescent
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 LuminescentVS();
        PixelShader = compile ps_2_0 LuminescentPS();
    }
}

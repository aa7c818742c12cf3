// AlphaChangeShader: the stones (and the placement cursor), lit by a point light, with an
// adjustable opacity and optional cross / circle marks for scoring.
// (Placeholder written for the port. On DesktopGL, stubs/ContentTools' PlainEffectProcessor
// keeps these parameters and draws with one plain shader instead of the functions below.)

float4x4 World;
float4x4 View;
float4x4 Projection;

float3 LightPosition;
float AmbientLight = 0.8;
float LightIntensity = 5;
float alpha = 1;
bool CrossMark = false;
bool CircleMark = false;

texture Texture;

sampler TextureSampler = sampler_state
{
    Texture = <Texture>;
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 WorldPosition : TEXCOORD1;
    float3 Normal : TEXCOORD2;
};

VertexOutput StoneVS(float4 position : POSITION0, float3 normal : NORMAL0, float2 texCoord : TEXCOORD0)
{
    VertexOutput output;
    float4 worldPosition = mul(position, World);
    output.Position = mul(mul(worldPosition, View), Projection);
    output.TexCoord = texCoord;
    output.WorldPosition = worldPosition.xyz;
    output.Normal = normalize(mul(normal, (float3x3)World));
    return output;
}

float4 StonePS(VertexOutput input) : COLOR0
{
    float3 toLight = LightPosition - input.WorldPosition;
    float diffuse = saturate(dot(normalize(toLight), normalize(input.Normal)));
    float light = AmbientLight + LightIntensity * diffuse / (1 + dot(toLight, toLight));
    float4 color = tex2D(TextureSampler, input.TexCoord) * light;
    float2 mark = abs(input.TexCoord - 0.5);
    if (CrossMark && abs(mark.x - mark.y) < 0.04)
        color.rgb = float3(1, 0, 0);
    if (CircleMark && abs(length(mark) - 0.3) < 0.04)
        color.rgb = float3(0, 0, 1);
    color.a = alpha;
    return color;
}

technique AlphaChange
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 StoneVS();
        PixelShader = compile ps_2_0 StonePS();
    }
}
